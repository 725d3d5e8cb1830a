/*
 * Runs a city transit card payment device from settings kept in the configuration store.
 * GetCityCardConfig copies those settings into a static model shared by every instance, and
 * InitCityCard either loads or overwrites them before it sets up the device with a command
 * handler. RequestFee reads only that static model, so it uses whatever settings were loaded last.
 * It then sends the fee and polls flags that the ReceiveRecord handler sets when the device
 * replies.
 */
using Shanghai.Infomation.CityCard;
using CYNEVIA.DeviceLink.Common;
using Newtonsoft.Json;
using System;


namespace CYNEVIA.DeviceLink.CityCard
{
    public class CityCardHelper : ICityCardHelper
    {
        private static readonly object locker = new object();
        public ICityCardDevice citycardDevice;
        /// <summary>
        /// Set only by the ReceiveRecord handler on a successful reply, and polled by RequestFee to
        /// end its wait.
        /// </summary>
        private bool m_bolTakeCityCard = false;
        private string CityCardNo = "";
        private string TransMsg = "";
        /// <summary>
        /// Static, so every helper instance shares the model that the most recent GetCityCardConfig
        /// call built.
        /// </summary>
        private static CityCardConfigModel cityCardConfigModel = new CityCardConfigModel();

        public CityCardHelper()
        {
            citycardDevice = new ShangHaiCardDevice();
            // Removing the handler before adding it keeps a single subscription of this handler on
            // the device.
            citycardDevice.ReceiveRecord -= citycardDevice_ReceiveRecord;
            citycardDevice.ReceiveRecord += citycardDevice_ReceiveRecord;
        }

        /// <summary>
        /// 获取交通卡配置信息
        /// </summary>
        /// <returns></returns>
        public ResultData GetCityCardConfig()
        {
            ResultData resultData = new ResultData();
            // Only the exact value "1" enables the card; a missing key falls back to "0".
            bool enabled = ConfigurationHelper.GetConfigValue("CityCardEnabled", "0").Equals("1");
            string parkUserCode = ConfigurationHelper.GetConfigValue("CityCardParkUserCode", "");
            string serviceCompanyCode = ConfigurationHelper.GetConfigValue("CityCardServiceCompanyCode", "");
            string deviceNo = ConfigurationHelper.GetConfigValue("CityCardDeviceNo", "");
            // int.Parse throws FormatException if the stored port or baud value is not numeric.
            int posSerialPortNo = int.Parse(ConfigurationHelper.GetConfigValue("CityCardPosSerialPortNo", "0"));
            int posBaudRate = int.Parse(ConfigurationHelper.GetConfigValue("CityCardPosBaudRate", "0"));

            cityCardConfigModel = new CityCardConfigModel()
            {
                CityCardEnabled = enabled,
                CityCardParkUserCode = parkUserCode,
                CityCardServiceCompanyCode = serviceCompanyCode,
                CityCardDeviceNo = deviceNo,
                CityCardPosSerialPortNo = posSerialPortNo,
                CityCardPosBaudRate = posBaudRate
            };
            resultData.Code = 0;
            resultData.Msg = "交通卡本地信息获取成功";
            resultData.Result = JsonConvert.SerializeObject(cityCardConfigModel);
            return resultData;
        }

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
        public ResultData InitCityCard(bool enabled, string parkUserCode, string serviceCompanyCode, string deviceNo, int posSerialPortNo, int posBaudRate)
        {
            ResultData resultData = new ResultData();

            // The load branch runs only for this exact set of arguments: enabled true, all three
            // strings empty, port 0 and baud 57600. For example, InitCityCard(true, "", "", "", 0,
            // 57600) reads the saved settings. Any other combination, including enabled false with
            // empty strings, is written to configuration as given.
            if (enabled && string.IsNullOrEmpty(parkUserCode) && string.IsNullOrEmpty(serviceCompanyCode) && string.IsNullOrEmpty(deviceNo) && posSerialPortNo == 0 && posBaudRate == 57600)
            {
                enabled = ConfigurationHelper.GetConfigValue("CityCardEnabled", "0").Equals("1");
                parkUserCode = ConfigurationHelper.GetConfigValue("CityCardParkUserCode", "");
                serviceCompanyCode = ConfigurationHelper.GetConfigValue("CityCardServiceCompanyCode", "");
                deviceNo = ConfigurationHelper.GetConfigValue("CityCardDeviceNo", "");
                posSerialPortNo = int.Parse(ConfigurationHelper.GetConfigValue("CityCardPosSerialPortNo", "0"));
                posBaudRate = int.Parse(ConfigurationHelper.GetConfigValue("CityCardPosBaudRate", "0"));
                // Its return value is ignored; the call only rebuilds the static model from the
                // settings just read.
                GetCityCardConfig();
            }
            else
            {
                ConfigurationHelper.SetConfigValue("CityCardEnabled", enabled ? "1" : "0");
                ConfigurationHelper.SetConfigValue("CityCardParkUserCode", parkUserCode);
                ConfigurationHelper.SetConfigValue("CityCardServiceCompanyCode", serviceCompanyCode);
                ConfigurationHelper.SetConfigValue("CityCardDeviceNo", deviceNo);
                ConfigurationHelper.SetConfigValue("CityCardPosSerialPortNo", posSerialPortNo.ToString());
                ConfigurationHelper.SetConfigValue("CityCardPosBaudRate", posBaudRate.ToString());
                // Refreshes the static model so RequestFee uses the values just saved, as the
                // load branch above does with the values it read.
                GetCityCardConfig();
            }

            // Built from the effective values, whether they were loaded or passed in.
            HuaTengCmdDeal cmdDeal = new HuaTengCmdDeal(parkUserCode, serviceCompanyCode, deviceNo);
            // Closes any earlier session before Init opens the device with the new port, baud rate
            // and handler.
            Stop();
            citycardDevice.Init(posSerialPortNo, posBaudRate, cmdDeal);
            // The device is closed again once Init returns, and RequestFee supplies the port and
            // baud rate with each request.
            citycardDevice.Close();
            resultData.Code = 0;
            resultData.Msg = "交通卡连接成功";
            return resultData;
        }

        /// <summary>
        /// 停止交通卡服务
        /// </summary>
        /// <returns></returns>
        public ResultData Stop()
        {
            ResultData resultData = new ResultData();
            citycardDevice.Close();
            resultData.Code = 0;
            resultData.Msg = "关闭交通卡成功";
            return resultData;
        }

        /// <summary>
        /// CA 卡中通过终端的费额。
        /// fee：整型，最终要扣除的运费,单位为分。
        /// </summary>
        /// <param name="fee"></param>
        /// <returns></returns>
        public ResultData RequestFee(int fee)
        {
            ResultData resultData = new ResultData();
            // Resets the per-request state so a result left over from an earlier request is not
            // reported for this one.
            m_bolTakeCityCard = false;
            CityCardNo = "";
            TransMsg = "";
            
            if (cityCardConfigModel.CityCardEnabled)
            {
                citycardDevice.RequestFee(fee, cityCardConfigModel.CityCardPosSerialPortNo, cityCardConfigModel.CityCardPosBaudRate);

                DateTime now = DateTime.Now;
                // Polls every 100 ms for up to 1500 ms. A reply that arrives after this window is
                // not reflected in the returned result.
                while (!m_bolTakeCityCard && (DateTime.Now - now).TotalMilliseconds < 1500)
                {
                    System.Threading.Thread.Sleep(100);
                }
                if (m_bolTakeCityCard)
                {
                    resultData.Code = 0;
                    resultData.Result = CityCardNo;
                    resultData.Msg = "交通卡交易成功|卡号:" + CityCardNo;
                }
                else
                {
                    // A failure reply sets TransMsg but not the flag, so the loop above still
                    // waits the full 1500 ms. If no reply came at all, the message ends with an
                    // empty TransMsg.
                    resultData.Code = 1;
                    resultData.Msg = "交通卡交易失败|" + TransMsg;
                }
            }
            else
            {
                // Returned when the static model has CityCardEnabled false, whether the setting is
                // stored as disabled or was never loaded.
                resultData.Code = -1;
                resultData.Msg = "交通卡功能未启用";
            }
            return resultData;
        }

        private void citycardDevice_ReceiveRecord(ReceiveData data)
        {
            // The device is closed on every reply, whether it succeeded or failed.
            citycardDevice.Close();//关闭交通卡

            // Only ReCode "00" counts as success; any other code stores the device message for
            // RequestFee to report.
            if (data.ReCode == "00")
            {
                JTKRecord jtkRecord = data.Record;  
                string record = JsonConvert.SerializeObject(jtkRecord);
                LogHelper.Info($"接收：ReCode:{data.ReCode}  Message:{data.Message}\nRecord：{record}\n");
                // The card face number becomes RequestFee's Result.
                CityCardNo = jtkRecord.CardFaceNum;
                m_bolTakeCityCard = true;
            }
            else
            {
                TransMsg = data.Message;
                LogHelper.Error($"接收：ReCode:{data.ReCode}  Message:{data.Message}\nRecord：null\n");
            }
        }  
    }
}
