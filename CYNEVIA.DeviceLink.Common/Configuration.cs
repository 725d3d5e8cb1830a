/*
 * Keeps the card reader's last port in the program's appSettings through ConfigurationHelper,
 * stored as text and read back as a byte.
 */
namespace CYNEVIA.DeviceLink.Common
{
    public static class Configuration
    {
        /// <summary>
        /// 读卡器上次成功的串口，未设置时为0
        /// </summary>
        public static byte ComPort4PrineTo
        {
            get { return byte.Parse(ConfigurationHelper.GetConfigValue("IplugPrineTo_ELDETIACardHelper_Port", "0")); }
            set { ConfigurationHelper.SetConfigValue("IplugPrineTo_ELDETIACardHelper_Port", value.ToString()); }
        }
    }
}
