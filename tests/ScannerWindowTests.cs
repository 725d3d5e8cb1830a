/*
 * xUnit tests that drive the frmIDC_V sample form through a ScannerWindow wrapper. Each test
 * clicks buttons by control name, reads or sets controls through window.Get and window.Do, and
 * checks the text in window.Info and the images from window.Picture. PlaceCard decides whether a
 * card lies on the glass for the next device call. Windows open connected unless built with
 * connect: false. The tests share state, including the static ScannerWindow.Connected flag, the
 * ini/sysSetup.ini file and the ScannerWindow.Results folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit never runs two classes of one collection at the same time, so these tests cannot race
    /// on the shared window state, settings file or result folder.
    /// </summary>
    [Collection("window")]
    public class ScannerWindowTests
    {
        /// <summary>
        /// Both constants must appear in window.Info after every successful recognition or chip
        /// read; AssertCardFields checks for them.
        /// </summary>
        const string Name = "Name: 张三";
        const string Number = "Number: 310115199001010011";

        /// <summary>
        /// btnConnect toggles. Its caption changes to Disconnect while connected, and the auto-mode
        /// check boxes are enabled only in that state.
        /// </summary>
        [Fact]
        public void ConnectsAndDisconnects()
        {
            using (var window = new ScannerWindow(connect: false))
            {
                window.Click("btnConnect");
                Assert.Equal("Device connected.", window.Info);
                Assert.True(window.Get(() => window.Find<CheckBox>("chkAutoScan").Enabled && window.Find<CheckBox>("chkAutoID2").Enabled));
                Assert.Equal("Disconnect", window.Get(() => window.Find<Button>("btnConnect").Text));
                window.Click("btnConnect");
                Assert.Equal("Device has been closed.", window.Info);
                Assert.False(window.Get(() => window.Find<CheckBox>("chkAutoScan").Enabled));
            }
        }

        /// <summary>
        /// The default constructor connects at once, so the failure message is already in Info
        /// before any click, and the static Connected flag stays false.
        /// </summary>
        [Fact]
        public void ConnectingWithoutScannerShowsTheErrorCode()
        {
            using (var window = new ScannerWindow(hasScanner: false))
            {
                Assert.Equal("Connection failed.\r\nPlease connect the device first. Error code: 1", window.Info);
                Assert.False(ScannerWindow.Connected);
            }
        }

        [Fact]
        public void ButtonsNeedingTheScannerAskToConnectFirst()
        {
            using (var window = new ScannerWindow(connect: false))
            {
                foreach (string button in new[] { "btnCalibrate", "btnDistortCalibrate", "btnCaptureImage", "btnGetIDResult", "btnGetImgFile",
                    "btnIdentifyFile", "btnIdentifyBufffer", "btnReadID2", "btnReadID2_FP", "btnCheckRFID", "btnReadSam",
                    "btnCardornot", "btnReadVIDPID", "btnNotify", "btnDecodeBarcode" })
                {
                    // Info is cleared before each click so that a message left by the previous
                    // button cannot satisfy the assertion.
                    window.Do(() => window.Find<TextBox>("txtInfo").Text = "");
                    window.Click(button);
                    Assert.Equal("Please connect the device first.", window.Info);
                }
            }
        }

        /// <summary>
        /// The window opens connected, which is why the Chinese caption of btnConnect reads as
        /// disconnect. Across both language switches the combo box stays on the entry whose text
        /// starts with 2.
        /// </summary>
        [Fact]
        public void SwitchesLanguageAndKeepsTheCardType()
        {
            using (var window = new ScannerWindow())
            {
                Assert.Equal("Scan and Recognise", window.Get(() => window.Find<Button>("btnGetIDResult").Text));
                window.Click("btnVersion");
                Assert.Equal("扫描识别", window.Get(() => window.Find<Button>("btnGetIDResult").Text));
                Assert.Equal("断开设备", window.Get(() => window.Find<Button>("btnConnect").Text));
                Assert.Equal("证件类型：", window.Get(() => window.Find<Label>("labCardType").Text));
                Assert.Equal("2：二代身份证(芯片)", window.Get(() => window.Find<ComboBox>("cboCardType").Text));
                window.Click("btnVersion");
                Assert.Equal("2：ID card (chip)", window.Get(() => window.Find<ComboBox>("cboCardType").Text));
            }
        }

        /// <summary>
        /// The combo index and the saved code differ: index 8 is written as CardType = 12. The
        /// second window is opened with resetSettings: false so that it reads back that file.
        /// </summary>
        [Fact]
        public void CardTypeAndLightsAreSavedAndRestored()
        {
            using (var window = new ScannerWindow(connect: false))
            {
                window.Do(() => window.Find<ComboBox>("cboCardType").SelectedIndex = 8);
                window.SetChecked("chkWH", false);
            }
            // The file is read only after the first window has been disposed; by then both changes
            // must be written.
            string saved = File.ReadAllText("ini/sysSetup.ini");
            // The trailing \s keeps a longer value such as 120 from matching.
            Assert.Matches(@"(?i)CardType\s*=\s*12\s", saved);
            Assert.Matches(@"(?i)LIGHT_WH\s*=\s*0\s", saved);
            using (var window = new ScannerWindow(connect: false, resetSettings: false))
            {
                Assert.Equal(8, window.Get(() => window.Find<ComboBox>("cboCardType").SelectedIndex));
                Assert.False(window.Get(() => window.Find<CheckBox>("chkWH").Checked));
                // IR stays checked, which shows that only the light the user changed was saved as
                // off.
                Assert.True(window.Get(() => window.Find<CheckBox>("chkIR").Checked));
            }
        }
    
        static void AssertCardFields(ScannerWindow window)
        {
            Assert.Contains(Name, window.Info);
            Assert.Contains(Number, window.Info);
        }

        static void AssertCardImage(System.Drawing.Image image)
        {
            // 640 by 404 is the size of the cut-out card. The raw glass capture is 1280 by 1024,
            // as checked in CapturesTheGlassAndCutsTheCardOut.
            Assert.Equal(new System.Drawing.Size(640, 404), image.Size);
        }

        [Fact]
        public void GrayCalibrationNeedsASheetOnTheGlass()
        {
            using (var window = new ScannerWindow())
            {
                // ClickAnswering answers the dialogs the click opens, in order, with the results
                // given. Calibration succeeds while the card is on the glass and fails once
                // PlaceCard(false) removes it.
                window.ClickAnswering("btnCalibrate", DialogResult.OK);
                Assert.Equal("Calibration done.", window.Info);
                window.PlaceCard(false);
                window.ClickAnswering("btnCalibrate", DialogResult.OK);
                Assert.Equal("Calibration failed.", window.Info);
            }
        }

        [Fact]
        public void FeedCalibrationRunsBothPassesOrIsCancelled()
        {
            using (var window = new ScannerWindow())
            {
                window.ClickAnswering("btnDistortCalibrate", DialogResult.OK, DialogResult.OK);
                Assert.Equal("Calibration done.", window.Info);
                // Cancelling the first of the two prompts ends the calibration without writing
                // anything, so Info stays empty.
                window.ClickAnswering("btnDistortCalibrate", DialogResult.Cancel);
                Assert.Equal("", window.Info);
            }
        }

        [Fact]
        public void CapturesTheGlassAndCutsTheCardOut()
        {
            using (var window = new ScannerWindow())
            {
                window.Click("btnCaptureImage");
                Assert.Equal(new System.Drawing.Size(1280, 1024), window.Picture("picIR").Size);
                AssertCardImage(window.Picture("picWH"));
            }
        }

        [Fact]
        public void ScansAndRecognisesTheChosenCardType()
        {
            using (var window = new ScannerWindow())
            {
                window.Click("btnGetIDResult");
                AssertCardFields(window);
                AssertCardImage(window.Picture("picIR"));
                AssertCardImage(window.Picture("picWH"));
                // One scan writes four bitmaps. The regex strips the trailing digits and .bmp, and
                // the ordinal sort keeps the order independent of culture.
                Assert.Equal(new[] { "ir_", "ir_h_", "wh_", "wh_h_" }, Directory.GetFiles(ScannerWindow.Results)
                    .Select(file => Regex.Replace(Path.GetFileName(file), @"\d+\.bmp$", "")).OrderBy(name => name, StringComparer.Ordinal));
                // Index 0 is a type this recognition rejects with error code 3, and the failure
                // also leaves picIR empty.
                window.Do(() => window.Find<ComboBox>("cboCardType").SelectedIndex = 0);
                window.Click("btnGetIDResult");
                Assert.Equal("IO_GetIDResult failed. Error code: 3", window.Info);
                Assert.Null(window.Picture("picIR"));
            }
        }

        [Fact]
        public void WritesTheCheckedLightsImages()
        {
            using (var window = new ScannerWindow())
            {
                // With IR unchecked, only the white-light image is produced.
                window.SetChecked("chkIR", false);
                window.Click("btnGetImgFile");
                Assert.Null(window.Picture("picIR"));
                AssertCardImage(window.Picture("picWH"));
            }
        }

        [Theory]
        [InlineData("btnIdentifyFile")]    // from the infrared file
        [InlineData("btnIdentifyBufffer")] // from the image buffer
        public void RecognisesIntoTheInfraredPicture(string button)
        {
            // Both buttons recognise the card and show the cut-out image in picIR rather than
            // picWH.
            using (var window = new ScannerWindow())
            {
                window.Click(button);
                AssertCardFields(window);
                AssertCardImage(window.Picture("picIR"));
            }
        }

        [Fact]
        public void RecognisesFromTheWhiteLightFile()
        {
            using (var window = new ScannerWindow())
            {
                window.Click("btnWHIdentify");
                AssertCardFields(window);
                AssertCardImage(window.Picture("picWH"));
                // With no card on the glass, reading the white-light image fails with error code
                // 2.
                window.PlaceCard(false);
                window.Click("btnWHIdentify");
                Assert.Equal("IO_GetIDImage_File failed. Error code: 2", window.Info);
            }
        }

        [Fact]
        public void ReadsTheChipInOneStep()
        {
            using (var window = new ScannerWindow())
            {
                window.Click("btnReadID2");
                AssertCardFields(window);
                // 102 by 126 is the size of the head photo read from the chip.
                Assert.Equal(new System.Drawing.Size(102, 126), window.Picture("picHead").Size);
            }
        }

        [Fact]
        public void ReadsTheChipStepByStepWithTheFingerprint()
        {
            using (var window = new ScannerWindow())
            {
                window.Click("btnReadID2_FP");
                AssertCardFields(window);
                Assert.NotNull(window.Picture("picHead"));
                // The fingerprint section follows the fields, and each fingerprint block starts on
                // a new paragraph with its hex bytes.
                Assert.Contains("Fingerprint:\r\n\r\n43 01 ", window.Info);
                Assert.Contains("\r\n\r\n43 02 ", window.Info);
                // Deleting chip.txt from the scanner folder removes the chip data, so the card
                // search fails on the second read.
                File.Delete(Path.Combine(window.Scanner, "chip.txt"));
                window.Click("btnReadID2_FP");
                Assert.Equal("SIO_SearchCard failed.", window.Info);
            }
        }

        [Fact]
        public void ReadsTheDeviceState()
        {
            using (var window = new ScannerWindow())
            {
                window.Click("btnCheckRFID");
                Assert.Equal("Success.\r\n\r\nRFID State: 1", window.Info);
                window.Click("btnReadSam");
                Assert.StartsWith("Success.\r\n\r\n05.01-20200101-0000123456-1234567890", window.Info);
                window.Click("btnReadVIDPID");
                Assert.Equal("Success.\r\n\r\nvid = 1155\r\npid = 22352", window.Info);
            }
        }

        [Fact]
        public void BeepsTheDevice()
        {
            using (var window = new ScannerWindow())
            {
                // StandardError.Capture collects whatever is written to descriptor 2 during the
                // click, which is where the beep report appears.
                Assert.Equal("ScanDll: beep (200 ms)\n", StandardError.Capture(() => window.Click("btnNotify")));
            }
        }

        [Fact]
        public void TellsWhetherACardLiesOnTheGlass()
        {
            using (var window = new ScannerWindow())
            {
                window.Click("btnCardornot");
                Assert.Equal("State is : 1", window.Info);
                window.PlaceCard(false);
                window.Click("btnCardornot");
                Assert.Equal("State is : 0", window.Info);
            }
        }

        [Fact]
        public void DecodesTheFirstBarcode()
        {
            using (var window = new ScannerWindow())
            {
                window.Click("btnDecodeBarcode");
                // The decoded text comes first, then its bytes in hex. Both light images are still
                // shown after decoding.
                Assert.StartsWith("-------------- Start Barcode 1D -------------\r\n\r\n310115199001010011\r\n\r\n33 31 30 31 ", window.Info);
                Assert.NotNull(window.Picture("picIR"));
                Assert.NotNull(window.Picture("picWH"));
            }
        }

        [Fact]
        public void AutoScanRecognisesEachNewlyPlacedCardOnce()
        {
            using (var window = new ScannerWindow(card: false))
            {
                // While auto-scan runs, the manual scan buttons stay disabled.
                window.SetChecked("chkAutoScan", true);
                Assert.False(window.Get(() => window.Find<Button>("btnGetIDResult").Enabled || window.Find<Button>("btnWHIdentify").Enabled));
                // Two rounds prove that each newly placed card is recognised exactly once.
                for (int card = 0; card < 2; card++)
                {
                    window.PlaceCard(true);
                    // WaitFor polls until the head picture appears, which marks the end of that
                    // card's recognition.
                    ScannerWindow.WaitFor(() => window.Picture("picHead") != null);
                    Assert.Contains(Number, window.Info);
                    window.Do(() => { window.Find<TextBox>("txtInfo").Text = ""; window.Find<PictureBox>("picHead").Image = null; });
                    // After outputs are cleared, the same card lies on the glass for 500 ms; Info
                    // must stay empty, so it is not recognised again.
                    System.Threading.Thread.Sleep(500);
                    Assert.Equal("", window.Info);
                    window.PlaceCard(false);
                    // The pause lets the worker see the glass empty, so the next PlaceCard(true)
                    // counts as a new card.
                    System.Threading.Thread.Sleep(300);
                }
                window.SetChecked("chkAutoScan", false);
                Assert.True(window.Get(() => window.Find<Button>("btnGetIDResult").Enabled));
            }
        }

        [Fact]
        public void AutoChipReadReadsNewCardsAsChipCards()
        {
            using (var window = new ScannerWindow(card: false))
            {
                // The type is set to 0 first. Index 2 afterwards shows that the chip read switched
                // the card type itself.
                window.Do(() => window.Find<ComboBox>("cboCardType").SelectedIndex = 0);
                window.SetChecked("chkAutoID2", true);
                window.PlaceCard(true);
                ScannerWindow.WaitFor(() => window.Info.Contains("Fingerprint:"));
                AssertCardFields(window);
                Assert.NotNull(window.Picture("picHead"));
                Assert.Equal(2, window.Get(() => window.Find<ComboBox>("cboCardType").SelectedIndex));
                window.SetChecked("chkAutoID2", false);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CloseStopsAutoModesAndClosesTheWindow(bool closeButton)
        {
            using (var window = new ScannerWindow())
            {
                window.SetChecked("chkAutoScan", true);
                // The private AutoScanOCR thread is fetched by reflection before closing, so the
                // test can check that it really stops.
                var worker = (System.Threading.Thread)typeof(IDC_V_Sample.frmIDC_V).GetField("AutoScanOCR",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(window.Form);
                if (closeButton) window.Click("btnClose");
                else window.Do(() => window.Form.Close()); // the title bar's close
                // Join returns false if the worker is still running after five seconds, which
                // fails the test.
                Assert.True(worker.Join(5000));
                ScannerWindow.WaitFor(() => window.Form.IsDisposed);
            }
        }
    }
}
