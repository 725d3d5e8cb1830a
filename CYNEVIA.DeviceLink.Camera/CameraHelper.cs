/*
 * Drives one webcam over DirectShow through AForge. GetCameraList scans video input devices into a
 * shared list whose indexes serve as camera ids. Start rescans, stops any running capture, opens
 * the chosen device and queues an automatic stop on a thread-pool thread. While it captures, the
 * NewFrame handler keeps a copy of the newest frame, which GetImage converts with
 * ConvertHelper.BitmapToBase64. All fields are static, so every instance shares one device, one
 * frame and one lock, and locker guards only the frame.
 */
using AForge.Video.DirectShow;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using CYNEVIA.DeviceLink.Common;
namespace CYNEVIA.DeviceLink.Camera
{
    public class CameraHelper : ICameraHelper
    {

        /// <summary>
        /// Replaced on each GetCameraList call; Start rescans before indexing it, so the ids it
        /// accepts match this scan.
        /// </summary>
        private static FilterInfoCollection _cameraList;
        private static VideoCaptureDevice _currentVideoDevice;
        /// <summary>
        /// Owned copy of the newest frame; null before the first frame of a capture and right after
        /// Start clears it.
        /// </summary>
        private static Bitmap _currentFrame;
        private static object locker = new object();

        public ResultData GetCameraList()
        {
            ResultData reObj = new ResultData();
            // Because the list is rebuilt on each call, an id from an earlier call can point at
            // another camera if devices were plugged in or removed since.
            _cameraList = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            List<KeyValuePair<int, string>> cameraInfo = new List<KeyValuePair<int, string>>();
             
            for (int i = 0; i < _cameraList.Count; i++)
            {
                cameraInfo.Add(new KeyValuePair<int, string>(i, _cameraList[i].Name));
            }
             
            if (cameraInfo.Count > 0)
            {
                reObj.Code = (int)ResultCode.success;
                reObj.Msg = "ok";
                // Serialized index/name pairs; for example, two cameras give ids 0 and 1.
                reObj.Result = ConvertHelper.GetStringByObject(cameraInfo); 
            }
            else
            {
                reObj.Code = (int)ResultCode.failed;
                reObj.Msg = "未检测到摄像头";
            }
            return reObj;
        }
        public ResultData GetImage()
        {
            // The capture thread disposes and replaces the frame under the same lock, so the
            // conversion never reads a bitmap that is being disposed.
            lock (locker)
            {
                ResultData reObj = new ResultData();
                if (_currentFrame == null)
                {
                    reObj.Code = (int)ResultCode.failed;
                    reObj.Msg = "暂无图像";
                    return reObj;
                }
                reObj.Code = (int)ResultCode.success;
                reObj.Msg = "ok";
                reObj.Result = ConvertHelper.BitmapToBase64(_currentFrame);
                return reObj;
            }
        }
        
        public ResultData Start(int cameraId, int holdtime)
        {
            ResultData reObj = GetCameraList();
            if (reObj.Code == (int)ResultCode.failed)//扫描摄像头失败
            {
                return reObj;
            }
            // Checked against the fresh scan; with two cameras, an id of 2 or -1 fails here before
            // any running device is touched.
            if (cameraId < 0 || cameraId >= _cameraList.Count || _cameraList[cameraId] == null)
            {
                reObj.Code = (int)ResultCode.failed;
                reObj.Msg = "设备不存在";
                return reObj;
            }
            // Stops any earlier capture before the new device is opened.
            Stop();
            lock (locker)
            {
                // Drops the previous camera's frame so GetImage reports no image until the new
                // device delivers one.
                if (_currentFrame != null)
                {
                    _currentFrame.Dispose();
                    _currentFrame = null;
                }
            }
             _currentVideoDevice = new VideoCaptureDevice(_cameraList[cameraId].MonikerString);
            _currentVideoDevice.NewFrame += _currentVideoDevice_NewFrame;
            _currentVideoDevice.Start();
            // Held in a local so the queued stop targets this device even if a later Start
            // replaces _currentVideoDevice.
            VideoCaptureDevice device = _currentVideoDevice;
            ThreadPool.QueueUserWorkItem(state => AutoStop(device, holdtime));
            reObj.Code = (int)ResultCode.success;
            reObj.Msg = "开启摄像头成功";
            return reObj;
        }
        private void _currentVideoDevice_NewFrame(object sender, AForge.Video.NewFrameEventArgs eventArgs)
        {
            lock (locker)
            {
                if (_currentFrame != null)
                {
                    _currentFrame.Dispose();
                    _currentFrame = null;
                }
                // Cloned so this class owns the copy; it lives until the next frame or the next
                // Start disposes it.
                _currentFrame = (Bitmap)eventArgs.Frame.Clone();
            }
        }
        private void AutoStop(VideoCaptureDevice device, int holdtime)
        {

            int waitSeconds = holdtime;
            // Zero means the default of 30 seconds; for example, 5 gives five one-second sleeps
            // and then the device this Start opened stops; a camera started later keeps running.
            // A negative value skips the wait.
            if (waitSeconds == 0)
                waitSeconds = 30;
            while (waitSeconds > 0)
            {  
                waitSeconds--; 
                Thread.Sleep(1000);
            }
            if (device.IsRunning)
            {
                device.Stop();
            }
        }
        public ResultData Stop()
        {
            ResultData reObj = new ResultData();
            // Succeeds even when nothing was started; the last frame is kept, so GetImage still
            // returns it after stopping.
            if (_currentVideoDevice != null)
            {
                if (_currentVideoDevice.IsRunning)
                {
                    _currentVideoDevice.Stop();
                }
            } 
            
            reObj.Code = (int)ResultCode.success;
            reObj.Msg = "关闭摄像头成功";
            return reObj;
        }
    }
}
