/*
 * Settings record for the transit-card terminal, which GetCityCardConfig returns as JSON: an
 * enable flag, three codes, and the terminal's serial port number and baud rate.
 */
namespace CYNEVIA.DeviceLink.CityCard
{
    /// <summary>
    /// 交通卡配置信息
    /// </summary>
    public class CityCardConfigModel
    {
        public bool CityCardEnabled { get; set; }
        public string CityCardParkUserCode { get; set; }
        public string CityCardServiceCompanyCode { get; set; }
        public string CityCardDeviceNo { get; set; }
        public int CityCardPosSerialPortNo { get; set; }
        public int CityCardPosBaudRate { get; set; }
    }
}
