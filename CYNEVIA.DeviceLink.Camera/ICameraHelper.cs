using CYNEVIA.DeviceLink.Common;
namespace CYNEVIA.DeviceLink.Camera
{
    /// <summary>
    /// Start runs the camera for holdtime seconds, with 0 meaning 30, and then stops it
    /// automatically. cameraId is an index from GetCameraList.
    /// </summary>
    public interface ICameraHelper
    {
        /// <summary>
        /// 获取摄像头列表
        /// </summary>
        /// <returns></returns>
        ResultData GetCameraList();
        /// <summary>
        /// 获取当前图像
        /// </summary>
        /// <returns></returns>
        ResultData GetImage();
        /// <summary>
        /// 开启摄像头
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="holdtime">持续时间 单位 秒</param>
        /// <returns></returns>
        ResultData Start(int cameraId,int holdtime);
        /// <summary>
        /// 关闭摄像头
        /// </summary>
        /// <returns></returns>
        ResultData Stop();
    }
}
