/*
 * Tests CityCardHelper against a terminal on COM3 at 57600 baud holding card 31000012345678 with a
 * balance of 500, all set through environment variables before each test. The tests check that
 * InitCityCard saves its settings to the config file for GetCityCardConfig, that charges succeed
 * until the balance runs out, and that a disabled terminal charges nothing.
 */
using System;
using System.IO;
using CYNEVIA.DeviceLink.CityCard;
using CYNEVIA.DeviceLink.Common;
using Xunit;

namespace Tests
{
    public class CityCardHelperTests
    {
        public CityCardHelperTests()
        {
            Environment.SetEnvironmentVariable("CITYCARD_PORT", "3");
            Environment.SetEnvironmentVariable("CITYCARD_BAUD", "57600");
            // Worked example: a balance of 500 less a charge of 300 leaves 200, so a second charge
            // of 300 is declined.
            Environment.SetEnvironmentVariable("CITYCARD_CARD", "31000012345678:500");
        }

        [Fact]
        public void InitSavesTheSettingsThatGetCityCardConfigReads()
        {
            var helper = new CityCardHelper();
            Assert.Equal("交通卡连接成功", helper.InitCityCard(true, "P01", "S01", "D01", 3, 57600).Msg);
            // A new helper returns the same values, so they come from the stored settings and not
            // from the helper object.
            Assert.Equal("{\"CityCardEnabled\":true,\"CityCardParkUserCode\":\"P01\",\"CityCardServiceCompanyCode\":\"S01\",\"CityCardDeviceNo\":\"D01\",\"CityCardPosSerialPortNo\":3,\"CityCardPosBaudRate\":57600}",
                new CityCardHelper().GetCityCardConfig().Result);
            // Each setting is stored in the .config file under the model's property name.
            Assert.Contains("<add key=\"CityCardDeviceNo\" value=\"D01\" />", File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile));
            // Empty codes and port 0 still connect, and the device number stays D01, so empty or
            // zero arguments do not overwrite stored values.
            Assert.Equal(0, helper.InitCityCard(true, "", "", "", 0, 57600).Code);
            Assert.Contains("\"CityCardDeviceNo\":\"D01\"", helper.GetCityCardConfig().Result);
        }

        [Fact]
        public void RequestFeeChargesTheCardUntilTheTerminalDeclines()
        {
            var helper = new CityCardHelper();
            helper.InitCityCard(true, "P01", "S01", "D01", 3, 57600);
            var paid = helper.RequestFee(300);
            Assert.Equal(0, paid.Code);
            Assert.Equal("31000012345678", paid.Result);
            var declined = helper.RequestFee(300);
            Assert.Equal(1, declined.Code);
            // A declined charge is code 1, and the message is the prefix followed by the
            // terminal's own message after '|'.
            Assert.Equal("交通卡交易失败|余额不足", declined.Msg);
            Environment.SetEnvironmentVariable("CITYCARD_CARD", "");
            // An empty CITYCARD_CARD splits into a single part, which the terminal reports as no
            // card.
            Assert.Equal("交通卡交易失败|未检测到卡", helper.RequestFee(1).Msg);
        }

        [Fact]
        public void RequestFeeOnADisabledTerminalDoesNotCharge()
        {
            var helper = new CityCardHelper();
            helper.InitCityCard(false, "P01", "S01", "D01", 3, 57600);
            var result = helper.RequestFee(1);
            // A disabled terminal returns -1 without sending the charge to the terminal.
            Assert.Equal(-1, result.Code);
            Assert.Equal("交通卡功能未启用", result.Msg);
            // the terminal is enabled in the stored settings, and set-up from them puts it to use
            ConfigurationHelper.SetConfigValue("CityCardEnabled", "1");
            // Port 0 and empty codes fall back to the stored COM3 and D01, so the terminal answers
            // and the charge of 1 goes through.
            Assert.Equal(0, helper.InitCityCard(true, "", "", "", 0, 57600).Code);
            Assert.Equal(0, helper.RequestFee(1).Code);
        }
    }
}
