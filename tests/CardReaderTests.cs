/*
 * Tests ELDETIACardHelper.ReadCard against a reader that PRINETO_PORT places on one of the listed
 * serial ports, holding the card named by PRINETO_CARD. The tests check reading on the port
 * remembered in Configuration.ComPort4PrineTo, scanning the other ports and saving the one that
 * answered, an empty reader, and a reader on no listed port.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CYNEVIA.DeviceLink.Common;
using CYNEVIA.DeviceLink.PrineTo;
using Xunit;

namespace Tests
{
    public class CardReaderTests : IDisposable
    {
        /// <summary>
        /// Port numbers from ComHelper. The tests use ports[0] and ports[1], so the constructor
        /// makes sure there are at least two.
        /// </summary>
        readonly List<int> ports = ComHelper.GetComList();
        readonly string extraPort;

        public CardReaderTests()
        {
            // Scanning needs two listed ports; a machine with one gets a second name under /dev.
            if (ports.Count < 2)
            {
                // Worked example: with ports [0] this writes /dev/ttyS1 and then reads the list
                // again.
                extraPort = "/dev/ttyS" + (ports.Count == 0 ? 0 : ports[0] + 1);
                File.WriteAllText(extraPort, "");
                ports = ComHelper.GetComList();
            }
            // xUnit builds a new instance for every test, so each test starts with this card and a
            // freshly read port list.
            Environment.SetEnvironmentVariable("PRINETO_CARD", "A1B2C3D4");
        }

        public void Dispose()
        {
            // Deletes only the file the constructor created, never a port that was already there.
            if (extraPort != null) File.Delete(extraPort);
        }

        static void ReaderOn(int port)
        {
            Environment.SetEnvironmentVariable("PRINETO_PORT", port.ToString());
        }

        [Fact]
        public void ReadsOnTheRememberedPort()
        {
            // The port is saved before the helper is made, so the reader is found on the
            // remembered port without scanning.
            Configuration.ComPort4PrineTo = (byte)ports[1];
            ReaderOn(ports[1]);
            var reader = new ELDETIACardHelper();
            // Capture returns the text written to standard error while the action runs. The reader
            // writes one line per beep command there.
            string beeps = StandardError.Capture(() =>
            {
                Assert.Equal("A1B2C3D4", reader.ReadCard().Result);
                Assert.Equal("读取成功", reader.ReadCard().Msg);
            });
            // once for a new card, three times for the same card again
            Assert.Equal($"PrineTo COM{ports[1]}: beep\nPrineTo COM{ports[1]}: beep beep beep\n", beeps);
        }

        [Fact]
        public void ScansThePortsAndKeepsTheOneThatAnswered()
        {
            Configuration.ComPort4PrineTo = (byte)ports[0];
            ReaderOn(ports[1]);
            // The remembered ports[0] has no reader, so the card is found by scanning the ports.
            Assert.Equal("A1B2C3D4", new ELDETIACardHelper().ReadCard().Result);
            // The port that answered is written back to the config file as the new remembered
            // port.
            Assert.Equal(ports[1], Configuration.ComPort4PrineTo);
        }

        [Fact]
        public void ReportsAnEmptyReader()
        {
            ReaderOn(ports[0]);
            Configuration.ComPort4PrineTo = (byte)ports[0];
            Environment.SetEnvironmentVariable("PRINETO_CARD", "");
            var result = new ELDETIACardHelper().ReadCard();
            // Code 3 with this message means the reader answered but held no card, or no changed
            // card.
            Assert.Equal(3, result.Code);
            Assert.Equal("无卡或卡无变化", result.Msg);
        }

        [Fact]
        public void ReaderOnNoListedPortGivesTheLastPortsCode()
        {
            // Port 250 is not among the listed ports, so every port tried fails, and the result is
            // the failure of the last port.
            ReaderOn(250);
            var result = new ELDETIACardHelper().ReadCard();
            Assert.Equal(1, result.Code);
            Assert.Equal("读卡器初始化失败，请检查设备连接和驱动。", result.Msg);
        }
    }
}
