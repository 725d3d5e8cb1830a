/*
 * Tests CameraHelper with the cameras listed in CAMERA_IMAGES, each of them an image file. The
 * tests cover listing, starting by index with a hold time, reading the latest frame as base64
 * JPEG, the camera stopping by itself, and the last frame being kept after that.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using AForge.Video.DirectShow;
using CYNEVIA.DeviceLink.Camera;
using Xunit;

namespace Tests
{
    public class CameraHelperTests
    {
        static readonly string Card = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scanner", "card.png");
        static readonly string Head = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scanner", "head.png");

        [Fact]
        public void ListsTheCamerasOrSaysThereIsNone()
        {
            Environment.SetEnvironmentVariable("CAMERA_IMAGES", Card + Path.PathSeparator + Head);
            var list = new CameraHelper().GetCameraList();
            Assert.Equal(0, list.Code);
            // Result is a JSON array of Key/Value pairs: the index that Start takes, and the
            // device name, which here is the file name.
            Assert.Equal("[{\"Key\":0,\"Value\":\"card.png\"},{\"Key\":1,\"Value\":\"head.png\"}]", list.Result);
            Environment.SetEnvironmentVariable("CAMERA_IMAGES", null);
            // With the variable cleared there are no devices, and the result is code 1 with a
            // message instead of an empty list.
            list = new CameraHelper().GetCameraList();
            Assert.Equal(1, list.Code);
            Assert.Equal("未检测到摄像头", list.Msg);
        }

        [Fact]
        public void StartedCameraGivesItsFramesAndStopsByItself()
        {
            Environment.SetEnvironmentVariable("CAMERA_IMAGES", Card + Path.PathSeparator + Head);
            var camera = new CameraHelper();
            // With two cameras listed, index 2 is out of range.
            Assert.Equal("设备不存在", camera.Start(2, 1).Msg);
            // the hold time of an earlier start does not stop a camera started after it
            Assert.Equal(0, camera.Start(0, 1).Code);
            Assert.Equal(0, camera.Start(1, 3).Code);
            ScannerWindow.WaitFor(() => camera.GetImage().Code == 0);
            // The device is kept in a private static field, so all CameraHelper objects share the
            // running camera. The test reads that field to watch the camera's state.
            var device = (VideoCaptureDevice)typeof(CameraHelper).GetField("_currentVideoDevice", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // This sleep outlasts the first start's hold time of 1, so a camera that is still
            // running shows that the later start's hold time of 3 is the one in force.
            System.Threading.Thread.Sleep(1500);
            Assert.True(device.IsRunning);
            // WaitFor polls for up to about 10 s while the camera stops by itself.
            ScannerWindow.WaitFor(() => !device.IsRunning);
            // the last frame stays after the stop
            using (var frame = new Bitmap(new MemoryStream(Convert.FromBase64String(camera.GetImage().Result))))
            using (var image = new Bitmap(Head))
            {
                // The frame must match the second camera's image, not the first one. Colour
                // channels may differ by up to 12 because the JPEG round trip is lossy.
                Assert.Equal(image.Size, frame.Size);
                Color expected = image.GetPixel(51, 10), actual = frame.GetPixel(51, 10);
                Assert.InRange(actual.B - expected.B, -12, 12);
                Assert.InRange(actual.R - expected.R, -12, 12);
            }
            // Stop still reports success after the camera has already stopped by itself.
            Assert.Equal(0, camera.Stop().Code);
        }
    }
}
