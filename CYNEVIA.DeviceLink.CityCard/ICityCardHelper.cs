using CYNEVIA.DeviceLink.Common;

namespace CYNEVIA.DeviceLink.CityCard
{
    /// <summary>
    /// Result codes are 0 for success. RequestFee also returns 1 for a failed charge and -1 when
    /// the feature is disabled. InitCityCard(true, "", "", "", 0, 57600) reads the stored settings
    /// instead of saving new ones.
    /// </summary>
    public interface ICityCardHelper
    {
        /// <summary>
        /// 获取交通卡配置信息
        /// </summary>
        /// <returns></returns>
        ResultData GetCityCardConfig();

        /// <summary>
        /// 初始化交通卡设备
        /// </summary>
        /// 传空参数则读取配置文件,边任意传入配置参数则重新设置配置文件的值
        /// <param name="enabled"></param>
        /// <param name="parkUserCode"></param>
        /// <param name="serviceCompanyCode"></param>
        /// <param name="deviceNo"></param>
        /// <param name="posSerialPortNo"></param>
        /// <param name="posBaudRate"></param>
        /// <returns></returns>
        ResultData InitCityCard(bool enabled, string parkUserCode, string serviceCompanyCode, string deviceNo, int posSerialPortNo, int posBaudRate);

        /// <summary>
        /// 停止交通卡服务
        /// </summary>
        /// <returns></returns>
        ResultData Stop();

        /// <summary>
        /// CA 卡中通过终端的费额。
        /// fee：整型，最终要扣除的运费,单位为分。
        /// </summary>
        /// <param name="fee"></param>
        /// <returns></returns>
        ResultData RequestFee(int fee);
    }
}
