/*
 * Serves as a Windows Forms panel for an ID-card scanner reached through static members of API. It
 * connects, captures and identifies card images, reads chip data, decodes barcodes and runs
 * calibration. Each button handler checks API.conn, clears the output with Init, calls one or more
 * IO_ routines, and treats a return of 0 as success. It then renders API.Rst through ShowContent
 * and loads result images into the picture boxes. The card type and the IR/WH light choices
 * persist in the INI file at API.FilePath, and cboCardType's index sets API.iCardType, which most
 * calls pass on. Two check boxes each start a polling thread that watches IO_GetDevTopState and
 * runs a read on the UI thread; the two are mutually exclusive and disable the device buttons
 * while running.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace IDC_V_Sample
{
	public class frmIDC_V : Form
	{
		/// <summary>
		/// Created in ChangeLanguage. Every GetString lookup goes through it and resolves against
		/// the current thread's UI culture, so it stays null until Load has run.
		/// </summary>
		private ResourceManager rm;

		/// <summary>
		/// Polling thread for chkAutoScan. A new Thread is built each time the box is checked, and
		/// it is aborted when the box is unchecked.
		/// </summary>
		private Thread AutoScanOCR;

		/// <summary>
		/// Polling thread for chkAutoID2, created and aborted the same way as AutoScanOCR.
		/// </summary>
		private Thread AutoRFID;

		/// <summary>
		/// 0 while Chinese resources are active, 1 for English. If the installed culture is
		/// neither, it keeps its default of 0, so the first btnVersion press switches to English.
		/// </summary>
		private int lang;

		private Button btnConnect;

		private Button btnVersion;

		private Button btnCalibrate;

		private GroupBox groupBox1;

		private Button btnGetIDResult;

		private Button btnDecodeBarcode;

		private Button btnNotify;

		private Button btnReadVIDPID;

		private Button btnReadSam;

		private Button btnCardornot;

		private Button btnCheckRFID;

		private Button btnReadID2_FP;

		private Button btnReadID2;

		private Button btnIdentifyFile;

		private Button btnIdentifyBufffer;

		private Button btnGetImgFile;

		private Button btnCaptureImage;

		private Button btnDistortCalibrate;

		private Button btnClose;

		/// <summary>
		/// Single output area. Each handler clears it through Init and then overwrites it or
		/// appends to it.
		/// </summary>
		private TextBox txtInfo;

		/// <summary>
		/// Shows the image read from API.HeadPath, or the wh_h_ file in auto-scan mode.
		/// </summary>
		private PictureBox picHead;

		/// <summary>
		/// Shows wh_ and WH_ files and the processed colour capture.
		/// </summary>
		private PictureBox picWH;

		/// <summary>
		/// Shows ir_ files, including the gray images used for identification.
		/// </summary>
		private PictureBox picIR;

		/// <summary>
		/// When checked, file-producing calls receive an ir_ path; otherwise they receive an empty
		/// string. The state persists as Setup/LIGHT_IR.
		/// </summary>
		private CheckBox chkIR;

		/// <summary>
		/// Same as chkIR for wh_ paths, persisted as Setup/LIGHT_WH.
		/// </summary>
		private CheckBox chkWH;

		/// <summary>
		/// Starts threadAutoRFID. SetState enables it only while connected.
		/// </summary>
		private CheckBox chkAutoID2;

		/// <summary>
		/// Starts threadAutoOCR. SetState enables it only while connected.
		/// </summary>
		private CheckBox chkAutoScan;

		/// <summary>
		/// Holds 15 items whose index maps to API.iCardType in cboCardType_SelectedIndexChanged.
		/// </summary>
		private ComboBox cboCardType;

		private Label labCardType;

        private Button btnWHIdentify;

		

        /// <summary>
        /// Reused by every INI read (SetCardType, SetCheckBox). SetCardType is also called
        /// from threadAutoRFID, so this buffer is touched from that thread too.
        /// </summary>
        private StringBuilder tmpstring = new StringBuilder(16);

		/// <summary>
		/// InitializeComponent never assigns it, so Dispose skips it while it stays null.
		/// </summary>
		private IContainer components = null;

		/// <summary>
		/// Only builds the controls. Texts remain designer placeholders such as "button1" until
		/// Load runs UpdateUI.
		/// </summary>
		public frmIDC_V()
		{
			this.InitializeComponent();
		}

		private void frmIDC_V_Load(object sender, EventArgs e)
		{
			// The order matters. ChangeLanguage fills cboCardType's items, and SetCardType can
			// only set SelectedIndex once those items exist. SetCheckBox follows, and each Checked
			// change it makes fires a handler that writes the same value back to the INI file.
			this.ChangeLanguage();
			this.SetCardType();
			this.SetCheckBox();
			// Creates Result relative to the current directory, while the handlers build their
			// paths from Application.StartupPath + "/Result".
			this.CheckFolder();
			// Auto modes stay unavailable until btnConnect succeeds.
			this.SetState(false);
			// The auto-mode threads hand each read to the UI thread with Invoke, since Mono's
			// controls are not safe to touch from another thread; nothing else crosses threads.
			Control.CheckForIllegalCrossThreadCalls = false;
		}

		/// <summary>
		/// Toggles only the two auto-mode boxes. The buttons remain enabled and each one checks
		/// API.conn itself.
		/// </summary>
		private void SetState(bool state)
		{
			this.chkAutoID2.Enabled = state;
			this.chkAutoScan.Enabled = state;
		}

		private void CheckFolder()
		{
			if (!Directory.Exists("Result"))
			{
				Directory.CreateDirectory("Result");
			}
		}
        //更改界面语言，zh中文 en英文
		private void ChangeLanguage()
		{
			this.rm = new ResourceManager(typeof(frmIDC_V));
			if (CultureInfo.InstalledUICulture.Name.Substring(0, 2) == "zh")
			{
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CHS");
				this.lang = 0;
			}
			else
			{
				if (CultureInfo.InstalledUICulture.Name.Substring(0, 2) == "en")
				{
					Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
					this.lang = 1;
				}
			}
			this.UpdateUI();
		}
        //更新界面显示文本
		private void UpdateUI()
		{
			if (API.conn)
            {
                this.btnConnect.Text = this.rm.GetString("btnDisconnect");
            }
			else
            {
                this.btnConnect.Text = this.rm.GetString("btnConnect");
            }
			this.btnCalibrate.Text = this.rm.GetString("btnCalibrate");
			this.btnCaptureImage.Text = this.rm.GetString("btnCaptureImage");
			this.btnIdentifyBufffer.Text = this.rm.GetString("btnIdentifyBufffer");
			this.btnReadID2.Text = this.rm.GetString("btnReadID2");
			this.btnCheckRFID.Text = this.rm.GetString("btnCheckRFID");
			this.btnReadSam.Text = this.rm.GetString("btnReadSam");
			this.btnNotify.Text = this.rm.GetString("btnNotify");
			this.btnDistortCalibrate.Text = this.rm.GetString("btnDistortCalibrate");
			this.btnGetImgFile.Text = this.rm.GetString("btnGetImgFile");
			this.btnGetIDResult.Text = this.rm.GetString("btnGetIDResult");
			this.btnIdentifyFile.Text = this.rm.GetString("btnIdentifyFile");
			this.btnReadID2_FP.Text = this.rm.GetString("btnReadID2_FP");
			this.btnCardornot.Text = this.rm.GetString("btnCardornot");
			this.btnReadVIDPID.Text = this.rm.GetString("btnReadVIDPID");
			this.btnDecodeBarcode.Text = this.rm.GetString("btnDecodeBarcode");
			this.btnVersion.Text = this.rm.GetString("btnVersion");
			this.btnClose.Text = this.rm.GetString("btnClose");
            this.btnWHIdentify.Text = this.rm.GetString("btnWHIdentify");
			// Clearing the items resets SelectedIndex to -1 and loses the current selection. That
			// is why btnVersion_Click calls SetCardType after UpdateUI.
			this.cboCardType.Items.Clear();
			// Each item is prefixed with its card-type code. Indices 0-7 carry codes 0-7 and
			// indices 8-14 carry codes 12-18, so index 8 is "12". SetCardType and
			// cboCardType_SelectedIndexChanged must keep the same mapping.
			this.cboCardType.Items.Add("0：" + this.rm.GetString("radioButton0"));
			this.cboCardType.Items.Add("1：" + this.rm.GetString("radioButton1"));
			this.cboCardType.Items.Add("2：" + this.rm.GetString("radioButton2"));
			this.cboCardType.Items.Add("3：" + this.rm.GetString("radioButton3"));
			this.cboCardType.Items.Add("4：" + this.rm.GetString("radioButton4"));
			this.cboCardType.Items.Add("5：" + this.rm.GetString("radioButton5"));
			this.cboCardType.Items.Add("6：" + this.rm.GetString("radioButton6"));
			this.cboCardType.Items.Add("7：" + this.rm.GetString("radioButton7"));
			this.cboCardType.Items.Add("12：" + this.rm.GetString("radioButton8"));
			this.cboCardType.Items.Add("13：" + this.rm.GetString("radioButton9"));
			this.cboCardType.Items.Add("14：" + this.rm.GetString("radioButton10"));
			this.cboCardType.Items.Add("15：" + this.rm.GetString("radioButton11"));
			this.cboCardType.Items.Add("16：" + this.rm.GetString("radioButton12"));
			this.cboCardType.Items.Add("17：" + this.rm.GetString("radioButton13"));
			this.cboCardType.Items.Add("18：" + this.rm.GetString("radioButton14"));
			this.chkIR.Text = this.rm.GetString("chkIr");
			this.chkWH.Text = this.rm.GetString("chkWh");
			this.chkAutoScan.Text = this.rm.GetString("chkAutoScan");
			this.chkAutoID2.Text = this.rm.GetString("chkAutoID2");
			this.labCardType.Text = this.rm.GetString("g_txt36");
		}
		//连接和断开
		private void btnConnect_Click(object sender, EventArgs e)
		{
			if (!API.conn)
			{
				// A return of 0 is taken as connected. Any other value is shown after the g_txt34
				// label in the error text.
				API.iRet = API.IO_HasScanner(API.DeviceName, this.Handle);
				if (API.iRet == 0)
				{
					API.conn = true;
					this.btnConnect.Text = this.rm.GetString("btnDisconnect");
					this.SetState(true);
					this.txtInfo.Text = this.rm.GetString("g_txt37");
				}
				else
				{
					API.conn = false;
					this.SetState(false);
					this.txtInfo.Text = this.rm.GetString("g_txt38") + "\r\n" + this.rm.GetString("g_txt35") 
						+ this.rm.GetString("g_txt34") + API.iRet.ToString();
				}
			}
			else
			{
				this.Init();
				if (this.chkAutoID2.Checked)
				{
					// Unchecking fires chkAutoID2_CheckedChanged, which aborts its thread and
					// re-enables the buttons.
					this.chkAutoID2.Checked = false;
				}
				Thread.Sleep(20);
				if (this.chkAutoScan.Checked)
				{
					this.chkAutoScan.Checked = false;
				}
				Thread.Sleep(20);
				API.conn = false;
				this.SetState(false);
				this.btnConnect.Text = this.rm.GetString("btnConnect");
				this.txtInfo.Text = "Device has been closed.";
			}
		}
		//采集图像
		private void btnCaptureImage_Click(object sender, EventArgs e)
		{
			if (API.conn)
			{
				this.Init();
				// IMAGEWIDTH x IMAGEHEIGHT bytes hold one 8-bit frame, and three times that holds
				// a 24-bit frame of the same size.
				int irSize = API.IMAGEWIDTH * API.IMAGEHEIGHT;
				// Example: for a 100 x 50 frame, irSize is 5000 and whSize is 15000.
				// processedImage is also 15000 bytes.
				int whSize = API.IMAGEWIDTH * API.IMAGEHEIGHT * 3;
				int width = 0;
				int height = 0;
				byte[] whImage = new byte[whSize];
				byte[] irImage = new byte[irSize];
				byte[] processedImage = new byte[irSize * 3];
				// "hhmmss" uses the 12-hour clock with no day. A capture at 01:05:09 AM and one at
				// 01:05:09 PM both produce 010509 and share a file name.
				string timeStamp = DateTime.Now.ToString("hhmmss");
				string whFile = Application.StartupPath + "/Result/wh_Original" + timeStamp + ".bmp";
				string irFile = Application.StartupPath + "/Result/ir_Original" + timeStamp + ".bmp";
				// irImage (the 8-bit buffer) is saved as the ir_ file at a fixed
				// IMAGEWIDTH x IMAGEHEIGHT x 8. whImage (the 24-bit buffer) goes through
				// IO_ProcessImage, and the result is saved as the wh_ file.
				API.iRet = API.IO_CaptureImage(ref irImage[0], irSize, ref whImage[0], whSize);
				if (API.iRet == 0)
				{
					API.IO_SaveImgFile(irFile, ref irImage[0], API.IMAGEWIDTH, API.IMAGEHEIGHT, 8, 100);
					Thread.Sleep(30);
					// The processed image lands in processedImage, and its width and height come
					// back in width and height. Those values, not IMAGEWIDTH x IMAGEHEIGHT, are
					// used to save it.
					API.iRet = API.IO_ProcessImage(ref whImage[0], API.SCAN_COLOR_MODE, API.iCardType, ref processedImage[0], ref width, ref height);
					if (API.iRet == 0)
					{
						API.IO_SaveImgFile(whFile, ref processedImage[0], width, height, 24, 100);
						Thread.Sleep(30);
						// Image.FromFile keeps the file open until the image is disposed. Init
						// disposes each picture's image at the start of the next handler.
						this.picIR.Image = Image.FromFile(irFile);
						this.picWH.Image = Image.FromFile(whFile);
						whImage = null;
						irImage = null;
						processedImage = null;
					}
					else
                    {
						whImage = null;
						irImage = null;
						processedImage = null;
						this.txtInfo.Text = "IO_ProcessImage " + this.rm.GetString("g_txt33") + this.rm.GetString("g_txt34") + API.iRet.ToString();
					}
				}
				else
				{
					whImage = null;
					irImage = null;
					processedImage = null;
					this.txtInfo.Text = "IO_CaptureImage " + this.rm.GetString("g_txt33") + this.rm.GetString("g_txt34") + API.iRet.ToString();
				}
			}
			else
			{
				this.txtInfo.Text = this.rm.GetString("g_txt35");
			}
		}
		//切换界面语言，中文或英文
		private void btnVersion_Click(object sender, EventArgs e)
		{
			if (this.lang == 0)
			{
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
				this.lang = 1;
			}
			else
			{
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CHS");
				this.lang = 0;
			}
			this.UpdateUI();
			this.SetCardType();
		}
		//关闭程序
		private void btnClose_Click(object sender, EventArgs e)
		{
			if (this.chkAutoID2.Checked)
			{
				this.chkAutoID2.Checked = false;
			}
			Thread.Sleep(20);
			if (this.chkAutoScan.Checked)
			{
				this.chkAutoScan.Checked = false;
			}
			Thread.Sleep(20);
			this.Close();
		}

		private void frmIDC_V_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The title bar's close stops the worker threads too; they would keep the process
			// running after the window is gone.
			this.chkAutoID2.Checked = false;
			this.chkAutoScan.Checked = false;
		}
		//校准
		private void btnCalibrate_Click(object sender, EventArgs e)
		{
			if (API.conn)
			{
				this.Init();
				MessageBox.Show("Please send the calibration paper into the scanner.", "IDC_V", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				if (0 == API.IO_CreateCalibrateData())
				{
					this.txtInfo.Text = this.rm.GetString("g_txt39");
				}
				else
				{
					this.txtInfo.Text = this.rm.GetString("g_txt40");
				}
			}
			else
			{
				this.txtInfo.Text = this.rm.GetString("g_txt35");
			}
		}
		//进纸校正
		private void btnDistortCalibrate_Click(object sender, EventArgs e)
		{
			if (API.conn)
			{
				this.Init();
				if (MessageBox.Show("Please put the calibration paper chess side down into the scanner first.", "IDC_V", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.OK)
				{
					API.iRet = API.IO_WriteCalibData(true);
					if (API.iRet == 0)
					{
						MessageBox.Show("Please put the calibration paper white side into the scanner.", "IDC_V", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						API.iRet = API.IO_WriteCalibData(false);
						if (API.iRet == 0)
						{
							this.txtInfo.Text = this.rm.GetString("g_txt39");
						}
						else
						{
							this.txtInfo.Text = "IO_WriteCalibData(false) " + this.rm.GetString("g_txt33");
						}
					}
					else
					{
						this.txtInfo.Text = "IO_WriteCalibData(true)" + this.rm.GetString("g_txt33");
					}
				}
			}
			else
			{
				this.txtInfo.Text = this.rm.GetString("g_txt35");
			}
		}
		//通知
		private void btnNotify_Click(object sender, EventArgs e)
		{
			if (API.conn)
			{
				this.Init();
				API.IO_NotifyBeep(200);
			}
			else
			{
				this.txtInfo.Text = this.rm.GetString("g_txt35");
			}
		}
		//条码识别
		private void btnDecodeBarcode_Click(object sender, EventArgs e)
		{
			if (API.conn)
			{
				this.Init();
				int len1D = 0;
				int lenGM = 0;
				int lenQR = 0;
				int lenPDF417 = 0;
				int lenDM = 0;
				string result = string.Empty;
				string irFile = Application.StartupPath + "/Result/IR_";
				string whFile = Application.StartupPath + "/Result/WH_";
				// Each symbology gets its own 4096-byte buffer, and its length comes back through
				// the matching ref int.
				byte[] buf1D = new byte[4096];
				byte[] bufGM = new byte[4096];
				byte[] bufQR = new byte[4096];
				byte[] bufPDF417 = new byte[4096];
				byte[] bufDM = new byte[4096];
				if (this.chkIR.Checked)
				{
					irFile = irFile + DateTime.Now.ToString("ddhhmmss") + "bc.bmp";
				}
				else
				{
					irFile = string.Empty;
				}
				if (this.chkWH.Checked)
				{
					whFile = whFile + DateTime.Now.ToString("ddhhmmss") + "bc.bmp";
				}
				else
				{
					whFile = string.Empty;
				}
				try
				{
					// A non-zero return leaves txtInfo empty, since Init cleared it and no else
					// branch writes it.
					API.iRet = API.IO_DecodeBarcode2(31, 14, irFile, whFile, 100, ref buf1D[0], ref len1D, ref bufGM[0], ref lenGM, ref bufQR[0], ref lenQR, ref bufPDF417[0], ref lenPDF417, ref bufDM[0], ref lenDM);
					if (API.iRet == 0)
					{
						API.IO_Notify(100);
						// Only the first non-empty result is shown, checked in the order 1D, GM,
						// QR, PDF417, DM. Each result appears twice: once as text by casting each
						// byte to char, and once as hex. Example: bytes 0x41 0x42 give "AB" and
						// "41 42 ".
						if (len1D > 0)
						{
							for (int i = 0; i < len1D; i++)
							{
								result += ((char)buf1D[i]).ToString();
							}
							this.txtInfo.Text = "-------------- Start Barcode 1D -------------\r\n\r\n" + result;
							result = string.Empty;
							for (int i = 0; i < len1D; i++)
							{
								result = result + buf1D[i].ToString("X2") + " ";
							}
							this.txtInfo.Text += "\r\n\r\n" + result + "\r\n\r\n------------------------ End Barcode 1D -----------------";
						}
						else
						{
							if (lenGM > 0)
							{
								for (int i = 0; i < lenGM; i++)
								{
									result += ((char)bufGM[i]).ToString();
								}
								this.txtInfo.Text = "-------------- Start Barcode lBufLenGM -------------\r\n\r\n" + result;
								result = string.Empty;
								for (int i = 0; i < lenGM; i++)
								{
									result = result + bufGM[i].ToString("X2") + " ";
								}
								this.txtInfo.Text += "\r\n\r\n" + result + "\r\n\r\n------------------------ End Barcode GM -----------------";
							}
							else
							{
								if (lenQR > 0)
								{
									for (int i = 0; i < lenQR; i++)
									{
										result += ((char)bufQR[i]).ToString();
									}
									this.txtInfo.Text = "-------------- Start Barcode QR -------------\r\n\r\n" + result;
									result = string.Empty;
									for (int i = 0; i < lenQR; i++)
									{
										result = result + bufQR[i].ToString("X2") + " ";
									}
									this.txtInfo.Text += "\r\n\r\n" + result + "\r\n\r\n------------------------ End Barcode QR -----------------";
								}
								else
								{
									if (lenPDF417 > 0)
									{
										for (int i = 0; i < lenPDF417; i++)
										{
											result += ((char)bufPDF417[i]).ToString();
										}
										this.txtInfo.Text = "-------------- Start Barcode PDF417 -------------\r\n\r\n" + result;
										result = string.Empty;
										for (int i = 0; i < lenPDF417; i++)
										{
											result = result + bufPDF417[i].ToString("X2") + " ";
										}
										this.txtInfo.Text += "\r\n\r\n" + result + "\r\n\r\n------------------------ End Barcode PDF417 -----------------";
									}
									else
									{
										if (lenDM > 0)
										{
											for (int i = 0; i < lenDM; i++)
											{
												result += ((char)bufDM[i]).ToString();
											}
											this.txtInfo.Text = "-------------- Start Barcode DM -------------\r\n\r\n" + result;
											result = string.Empty;
											for (int i = 0; i < lenDM; i++)
											{
												result = result + bufDM[i].ToString("X2") + " ";
											}
											this.txtInfo.Text += "\r\n\r\n" + result + "\r\n\r\n------------------------ End Barcode DM -----------------";
										}
									}
								}
							}
						}
						if (this.chkIR.Checked)
						{
							this.picIR.Image = Image.FromFile(irFile);
						}
						if (this.chkWH.Checked)
						{
							this.picWH.Image = Image.FromFile(whFile);
						}
						buf1D = null;
						bufGM = null;
						bufQR = null;
						bufPDF417 = null;
						bufDM = null;
						GC.Collect();
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.ToString());
				}
			}
			else
			{
				this.txtInfo.Text = this.rm.GetString("g_txt35");
			}
		}
		//读取VID,PID
		private void btnReadVIDPID_Click(object sender, EventArgs e)
		{
			if (API.conn)
			{
				this.Init();
				int vid = 0;
				int pid = 0;
				API.IO_GetVidPid(ref vid, ref pid);
				this.txtInfo.Text = "Success.\r\n\r\nvid = " + vid.ToString() + "\r\npid = " + pid.ToString();
			}
			else
			{
				this.txtInfo.Text = this.rm.GetString("g_txt35");
			}
		}
		//读取Sam信息
		private void btnReadSam_Click(object sender, EventArgs e)
		{
			if (API.conn)
			{
				this.Init();
				int len = 0;
				// All 48 bytes are printed as characters, whatever length comes back in len.
				byte[] samId = new byte[48];
				API.iRet = API.IO_ReadSAMID(ref samId[0], ref len);
				if (API.iRet == 0)
				{
					this.txtInfo.Text = "Success.\r\n\r\n";
					for (int i = 0; i < samId.Length; i++)
					{
                        this.txtInfo.Text += ((char)samId[i]).ToString();
					}
				}
				else
				{
					// On failure, shows the return code after the g_txt34 label.
					this.txtInfo.Text = "Get info of SAM " + this.rm.GetString("g_txt33") + this.rm.GetString("g_txt34") + API.iRet.ToString();
				}
			}
			else
			{
				this.txtInfo.Text = this.rm.GetString("g_txt35");
			}
		}
		//RFID检测
		private void btnCheckRFID_Click(object sender, EventArgs e)
		{
			if (API.conn)
			{
				this.Init();
				API.iRet = API.IO_GetRFIDState();
				this.txtInfo.Text = "Success.\r\n\r\nRFID State: " + API.iRet.ToString();
			}
			else
			{
				this.txtInfo.Text = this.rm.GetString("g_txt35");
			}
		}

		/// <summary>
		/// Clears the output and disposes each picture's image before dropping it. This releases
		/// the bitmap and any file FromFile still holds open. The null-conditional calls cover
		/// empty boxes.
		/// </summary>
		private void Init()
		{
			this.txtInfo.Text = string.Empty;
			this.picHead.Image?.Dispose();
			this.picHead.Image = null;
			this.picWH.Image?.Dispose();
			this.picWH.Image = null;
			this.picIR.Image?.Dispose();
			this.picIR.Image = null;
		}
		//读取RF卡
		private void btnReadID2_Click(object sender, EventArgs e)
		{
			if (API.conn)
			{
				this.Init();
				API.iRet = API.IO_SSReadCard2(ref API.Rst, API.HeadPath);
				if (API.iRet == 0)
				{
					API.IO_Notify(100);
					this.ShowContent();
					this.picHead.Image = this.GetFile(API.HeadPath);
				}
			}
			else
			{
				this.txtInfo.Text = this.rm.GetString("g_txt35");
			}
		}
       //显示身份信息
		private void ShowContent()
		{
            this.txtInfo.Text = this.rm.GetString("g_txt1") + Encoding.Default.GetString(API.Rst.name);
			this.txtInfo.Text = this.txtInfo.Text + "\r\n\r\n" + this.rm.GetString("g_txt2") + Encoding.Default.GetString(API.Rst.sex);
			this.txtInfo.Text = this.txtInfo.Text + "\r\n\r\n" + this.rm.GetString("g_txt12") + Encoding.Default.GetString(API.Rst.Gender);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt3") + Encoding.Default.GetString(API.Rst.birthday);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt11") + Encoding.Default.GetString(API.Rst.signdate);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt5") + Encoding.Default.GetString(API.Rst.validterm);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt6") + Encoding.Default.GetString(API.Rst.address);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt7") + Encoding.Default.GetString(API.Rst.number);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt8") + Encoding.Default.GetString(API.Rst.organs);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt16") + Encoding.Default.GetString(API.Rst.SurnameEN);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt17") + Encoding.Default.GetString(API.Rst.nameEN);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt27") + Encoding.Default.GetString(API.Rst.ENfullname);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt29") + Encoding.Default.GetString(API.Rst.Nationality);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt21") + Encoding.Default.GetString(API.Rst.id);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt13") + Encoding.Default.GetString(API.Rst.Leavetime);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt14") + Encoding.Default.GetString(API.Rst.placeCH);
			this.txtInfo.Text = this.txtInfo.Text
                            + "\r\n\r\n" + this.rm.GetString("g_txt15") + Encoding.Default.GetString(API.Rst.placeEN);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt18") + Encoding.Default.GetString(API.Rst.BirthplaceCH);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt20") + Encoding.Default.GetString(API.Rst.BirthplaceEN);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt23") + Encoding.Default.GetString(API.Rst.szCodeOne);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt24") + Encoding.Default.GetString(API.Rst.szCodeTwo);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt25") + Encoding.Default.GetString(API.Rst.szCodeThree);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt31") + Encoding.Default.GetString(API.Rst.Permitnumber_number);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt28") + Encoding.Default.GetString(API.Rst.Vocational);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt19") + Encoding.Default.GetString(API.Rst.DocumentsCategory);
			this.txtInfo.Text = this.txtInfo.Text 
				            + "\r\n\r\n" + this.rm.GetString("g_txt32") + Encoding.Default.GetString(API.Rst.Other);
		}
		//根据配置设置证件类型
		private void SetCardType()
		{
			API.GetPrivateProfileString("Setup", "CardType", "", this.tmpstring, 6, API.FilePath);
			switch (this.tmpstring.ToString())
			{
			case "0":
				this.cboCardType.SelectedIndex = 0;
				break;
			case "1":
				this.cboCardType.SelectedIndex = 1;
				break;
			case "2":
				this.cboCardType.SelectedIndex = 2;
				break;
			case "3":
				this.cboCardType.SelectedIndex = 3;
				break;
			case "4":
				this.cboCardType.SelectedIndex = 4;
				break;
			case "5":
				this.cboCardType.SelectedIndex = 5;
				break;
			case "6":
				this.cboCardType.SelectedIndex = 6;
				break;
			case "7":
				this.cboCardType.SelectedIndex = 7;
				break;
			case "12":
				this.cboCardType.SelectedIndex = 8;
				break;
			case "13":
				this.cboCardType.SelectedIndex = 9;
				break;
			case "14":
				this.cboCardType.SelectedIndex = 10;
				break;
			case "15":
				this.cboCardType.SelectedIndex = 11;
				break;
			case "16":
				this.cboCardType.SelectedIndex = 12;
				break;
			case "17":
				this.cboCardType.SelectedIndex = 13;
				break;
			case "18":
				this.cboCardType.SelectedIndex = 14;
				break;
			}
		}

		private void chkIR_CheckedChanged(object sender, EventArgs e)
		{
			string value = string.Empty;
			if (this.chkIR.Checked)
			{
				value = "1";
			}
			else
			{
				value = "0";
			}
			API.WritePrivateProfileString("Setup", "LIGHT_IR", value, API.FilePath);
		}

		private void chkWH_CheckedChanged(object sender, EventArgs e)
		{
			string value = string.Empty;
			if (this.chkWH.Checked)
			{
				value = "1";
			}
			else
			{
				value = "0";
			}
			API.WritePrivateProfileString("Setup", "LIGHT_WH", value, API.FilePath);
		}

		private void SetCheckBox()
		{
			API.GetPrivateProfileString("Setup", "LIGHT_IR", "", this.tmpstring, 6, API.FilePath);
			if (this.tmpstring.ToString() == "1")
			{
				this.chkIR.Checked = true;
			}
			API.GetPrivateProfileString("Setup", "LIGHT_WH", "", this.tmpstring, 6, API.FilePath);
			if (this.tmpstring.ToString() == "1")
			{
				this.chkWH.Checked = true;
			}
		}
		//读取RFID-护照
		private void btnReadID2_FP_Click(object sender, EventArgs e)
		{
			if (API.conn)
			{
				int fpFlag = 0;
                string hex = string.Empty;
                byte[] fpData = new byte[1024];
				this.Init();
				if (API.IO_StartRFID())
				{
					Thread.Sleep(20);
					if (API.IO_SearchCard() == 0)
					{
						Thread.Sleep(20);
						if (API.IO_SelectCard() == 0)
						{
							Thread.Sleep(20);
							// When fpFlag comes back as 1, the 1024-byte fpData holds extra data. It
							// is printed as two hex blocks of 512 bytes each, the first under the
							// g_info1 label.
							API.iRet = API.IO_ReadCard2(ref API.Rst, ref fpFlag, ref fpData[0]);
							if (API.iRet == 0)
							{
								API.IO_Notify(100);
								this.ShowContent();
								this.picHead.Image = this.GetFile(API.HeadPath);
								if (fpFlag == 1)
								{
									// Example: fpData[0] = 0x1F adds "1F " to the first block.
									// Bytes 512 to 1023 form the second block.
									for (int i = 0; i < 512; i++)
									{
										hex = hex + fpData[i].ToString("X2") + " ";
									}
									this.txtInfo.Text = string.Concat(new string[]
									{
                                        this.txtInfo.Text, "\r\n\r\n", this.rm.GetString("g_info1"), "\r\n\r\n", hex
									});
									hex = string.Empty;
									for (int i = 512; i < fpData.Length; i++)
									{
										hex = hex + fpData[i].ToString("X2") + " ";
									}
									this.txtInfo.Text += "\r\n\r\n" + hex;
								}
							}
							fpData = null;
						}
						else
						{
							this.txtInfo.Text = "IO_SelectCard" + this.rm.GetString("g_txt33");
						}
					}
					else
					{
						this.txtInfo.Text = "SIO_SearchCard " + this.rm.GetString("g_txt33");
					}
				}
				else
				{
					this.txtInfo.Text = "IO_StartRFID " + this.rm.GetString("g_txt33");
				}
			}
			else
			{
				this.txtInfo.Text = this.rm.GetString("g_txt35");
			}
		}
		//检测是否放入证件
		private void btnCardornot_Click(object sender, EventArgs e)
		{
			if (API.conn)
			{
				API.iRet = API.IO_GetDevTopState();
				this.txtInfo.Text = "State is : " + API.iRet.ToString();
			}
			else
			{
				this.txtInfo.Text = this.rm.GetString("g_txt35");
			}
		}
		//获取识别结果
		private void btnGetIDResult_Click(object sender, EventArgs e)
		{
			if (API.conn)
			{
				this.Init();
				string irHeadFile = Application.StartupPath + "/Result/ir_h_";
				string whHeadFile = Application.StartupPath + "/Result/wh_h_";
				string irFile = Application.StartupPath + "/Result/ir_";
				string whFile = Application.StartupPath + "/Result/wh_";
				// "ddhhmms" ends in an unpadded seconds field. Day 05 at 03:07:09 gives "0503079",
				// and at 03:07:15 gives "05030715".
				string timeStamp = DateTime.Now.ToString("ddhhmms");
				if (this.chkIR.Checked)
				{
					irFile = irFile + timeStamp + ".bmp";
					irHeadFile = irHeadFile + timeStamp + ".bmp";
				}
				else
				{
					irFile = string.Empty;
					irHeadFile = string.Empty;
				}
				if (this.chkWH.Checked)
				{
					whFile = whFile + timeStamp + ".bmp";
					whHeadFile = whHeadFile + timeStamp + ".bmp";
				}
				else
				{
					whFile = string.Empty;
					whHeadFile = string.Empty;
				}
				try
				{
					API.iRet = API.IO_GetIDResult(API.iCardType, irFile, whFile, irHeadFile, whHeadFile, 100, ref API.Rst);
					if (API.iRet == 0)
					{
						API.IO_Notify(100);
						this.ShowContent();
						if (this.chkIR.Checked)
						{
							this.picIR.Image = Image.FromFile(irFile);
						}
						if (this.chkWH.Checked)
						{
							this.picWH.Image = Image.FromFile(whFile);
						}
					}
					else
					{
						this.txtInfo.Text = "IO_GetIDResult " + this.rm.GetString("g_txt33") + this.rm.GetString("g_txt34") + API.iRet.ToString();
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.ToString());
				}
			}
			else
			{
				this.txtInfo.Text = this.rm.GetString("g_txt35");
			}
		}
		//获取证件图片
		private void btnGetImgFile_Click(object sender, EventArgs e)
		{
			if (API.conn)
			{
				this.Init();
				string irFile = Application.StartupPath + "/Result/ir_";
				string whFile = Application.StartupPath + "/Result/wh_";
				string timeStamp = DateTime.Now.ToString("ddhhmmss");
				if (this.chkIR.Checked)
				{
					irFile = irFile + timeStamp + ".bmp";
					// The first argument is SCAN_GRAY_MODE wherever an ir_ file is requested and
					// SCAN_COLOR_MODE for wh_ files.
					API.iRet = API.IO_GetIDImage_File(API.SCAN_GRAY_MODE, API.iCardType, 100, irFile);
					if (API.iRet == 0)
					{
						this.picIR.Image = Image.FromFile(irFile);
					}
				}
				if (this.chkWH.Checked)
				{
					whFile = whFile + timeStamp + ".bmp";
					API.iRet = API.IO_GetIDImage_File(API.SCAN_COLOR_MODE, API.iCardType, 100, whFile);
					if (API.iRet == 0)
					{
						this.picWH.Image = Image.FromFile(whFile);
					}
					else
					{
						this.txtInfo.Text = "IO_GetIDImage_File " + this.rm.GetString("g_txt33") + this.rm.GetString("g_txt34") + API.iRet.ToString();
					}
				}
			}
			else
			{
				this.txtInfo.Text = this.rm.GetString("g_txt35");
			}
		}
		//识别证件
		private void btnIdentifyFile_Click(object sender, EventArgs e)
		{
			if (API.conn)
			{
				this.Init();
				string srcImage = Application.StartupPath + "/Result/ir_";
				srcImage = srcImage + DateTime.Now.ToString("ddhhmmss") + ".bmp";
				API.iRet = API.IO_GetIDImage_File(API.SCAN_GRAY_MODE, API.iCardType, 100, srcImage);
				if (API.iRet == 0)
				{
					API.iRet = API.IO_IdentifyCard_File(srcImage, API.iCardType, null, ref API.Rst);
					if (API.iRet == 0)
					{
						API.IO_Notify(100);
						this.ShowContent();
						this.picIR.Image = Image.FromFile(srcImage);
					}
					else
					{
						this.txtInfo.Text = "IO_IdentifyCard_File " + this.rm.GetString("g_txt33") + this.rm.GetString("g_txt34") + API.iRet.ToString();
					}
				}
				else
				{
					this.txtInfo.Text = "IO_GetIDImage_File " + this.rm.GetString("g_txt33") + this.rm.GetString("g_txt34") + API.iRet.ToString();
				}
			}
			else
			{
				this.txtInfo.Text = this.rm.GetString("g_txt35");
			}
		}
		//识别证件
		private void btnIdentifyBufffer_Click(object sender, EventArgs e)
		{
			if (API.conn)
			{
				this.Init();
				int imageSize = API.IMAGEWIDTH * API.IMAGEHEIGHT;
				int width = 0;
				int height = 0;
				// Three times the image size. The actual width and height come back in width and
				// height.
				byte[] image = new byte[imageSize * 3];
				string irFile = Application.StartupPath + "/Result/ir_" + DateTime.Now.ToString("ddhhmmss") + ".bmp";
				API.iRet = API.IO_GetIDImage_Buff(API.SCAN_GRAY_MODE, API.iCardType, ref image[0], ref width, ref height);
				if (API.iRet == 0)
				{
					API.IO_SaveImgFile(irFile, ref image[0], width, height, 8, 100);
					Thread.Sleep(100);
					API.iRet = API.IO_IdentifyCard_Buff(ref image[0], width, height, API.SCAN_GRAY_MODE, API.iCardType, ref API.Rst);
					if (API.iRet == 0)
					{
						image = null;
						API.IO_Notify(100);
						this.ShowContent();
						this.picIR.Image = Image.FromFile(irFile);
					}
					else
					{
						image = null;
						this.txtInfo.Text = "IO_IdentifyCard_Buff " + this.rm.GetString("g_txt33") + this.rm.GetString("g_txt34") + API.iRet.ToString();
					}
				}
				else
				{
					image = null;
					this.txtInfo.Text = "IO_GetIDImage_Buff " + this.rm.GetString("g_txt33") + this.rm.GetString("g_txt34") + API.iRet.ToString();
				}
			}
			else
			{
				this.txtInfo.Text = this.rm.GetString("g_txt35");
			}
		}

		private Image GetFile(string path)
		{
			FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read);
			// The image read from the stream needs the stream for its whole life; the copy does
			// not, so the stream can be closed.
			Image image = Image.FromStream(stream);
			Image result = new Bitmap(image);
			image.Dispose();
			stream.Close();
			return result;
		}
		//设置按键状态
		private void SetButtonState(bool state)
		{
			this.btnCalibrate.Enabled = state;
			this.btnCaptureImage.Enabled = state;
			this.btnIdentifyBufffer.Enabled = state;
			this.btnReadID2.Enabled = state;
			this.btnCheckRFID.Enabled = state;
			this.btnReadSam.Enabled = state;
			this.btnNotify.Enabled = state;
			this.btnDistortCalibrate.Enabled = state;
			this.btnGetImgFile.Enabled = state;
			this.btnGetIDResult.Enabled = state;
			this.btnIdentifyFile.Enabled = state;
			this.btnReadID2_FP.Enabled = state;
			this.btnCardornot.Enabled = state;
			this.btnReadVIDPID.Enabled = state;
			this.btnDecodeBarcode.Enabled = state;
			this.btnVersion.Enabled = state;
			this.btnWHIdentify.Enabled = state;
		}
		//自动获取结果标志
		private void chkAutoScan_CheckedChanged(object sender, EventArgs e)
		{
			if (this.chkAutoScan.Checked)
			{
				this.Init();
				if (this.chkAutoID2.Checked)
					this.chkAutoID2.Checked = false;
				this.SetButtonState(false);
				this.AutoScanOCR = new Thread(new ThreadStart(this.threadAutoOCR));
				this.AutoScanOCR.Start();
			}
			else
			{
				this.SetButtonState(true);
				this.AutoScanOCR.Abort();
			}
		}
		//自动获取结果
		private void threadAutoOCR()
		{
			int state = 0;
			int lastState = 0;
			string irFile = string.Empty;
			string whFile = string.Empty;
			string irHeadFile = string.Empty;
			string whHeadFile = string.Empty;
			for (; ; )
			{
				state = API.IO_GetDevTopState();
				// A read starts only when the state changes from something else to 1. lastState
				// holds the previous poll, so a card left in place is read once. The poll interval
				// is 100 ms.
				if (state == 1 && lastState == 0)
				this.Invoke(new MethodInvoker(delegate
				{
					this.txtInfo.Text = "Start to auto recognise....\r\n";
					string timeStamp = DateTime.Now.ToString("ddhhmmss");
					if (this.chkIR.Checked)
					{
						irFile = Application.StartupPath + "/Result/ir_" + timeStamp + ".bmp";
						irHeadFile = Application.StartupPath + "/Result/ir_h_" + timeStamp + ".bmp";
					}
					else
					{
						irFile = string.Empty;
						irHeadFile = string.Empty;
					}
					if (this.chkWH.Checked)
					{
						whFile = Application.StartupPath + "/Result/wh_" + timeStamp + ".bmp";
						whHeadFile = Application.StartupPath + "/Result/wh_h_" + timeStamp + ".bmp";
					}
					else
					{
						whFile = string.Empty;
						whHeadFile = string.Empty;
					}
					this.txtInfo.Text += "Ready to capture image......\r\n\r\n";
					// ShowContent on success replaces the two progress lines written just before.
					API.iRet = API.IO_GetIDResult(API.iCardType, irFile, whFile, irHeadFile, whHeadFile, 100, ref API.Rst);
					if (API.iRet == 0)
					{
						API.IO_Notify(100);
						this.ShowContent();
						if (this.chkIR.Checked)
						{
							this.picIR.Image = this.GetFile(irFile);
						}
						if (this.chkWH.Checked)
						{
							this.picWH.Image = this.GetFile(whFile);
							this.picHead.Image = this.GetFile(whHeadFile);
						}
					}
					else
					{
						this.txtInfo.Text = "IO_GetIDResult " + this.rm.GetString("g_txt33") + this.rm.GetString("g_txt34") + API.iRet.ToString();
					}
				}));
				Thread.Sleep(100);
				// Example: polls returning 0, 1, 1, 0, 1 start reads on the second and fifth polls
				// only.
				lastState = state;
			}
		}
		//自动获取证件信息
		private void chkAutoID2_CheckedChanged(object sender, EventArgs e)
		{
			if (this.chkAutoID2.Checked)
			{
				this.Init();
				if (this.chkAutoScan.Checked)
					this.chkAutoScan.Checked = false;
				this.SetButtonState(false);
				this.AutoRFID = new Thread(new ThreadStart(this.threadAutoRFID));
				this.AutoRFID.Start();
			}
			else
			{
				this.SetButtonState(true);
				this.AutoRFID.Abort();
			}
		}
		//自动获取RFID信息
		private void threadAutoRFID()
		{
			int state = 0;
			int lastState = 0;
			for (; ; )
			{
				state = API.IO_GetDevTopState();
				if (state == 1)
				{
					if (lastState == 0)
					this.Invoke(new MethodInvoker(delegate
					{
						this.txtInfo.Text = "Start to auto RFID ......\r\n\r\n";
						// The auto chip read forces card type 2 and saves it. SetCardType then
						// reloads it from the INI file, which moves the combo to index 2 and fires
						// its handler, writing 2 again.
						API.iCardType = 2;
						API.WritePrivateProfileString("Setup", "CardType", API.iCardType.ToString(), API.FilePath);
						this.SetCardType();
						int fpFlag = 0;
						byte[] fpData = new byte[1024];
						// Like the manual read, this returns a flag in fpFlag and a 1024-byte block,
						// printed as two 512-byte hex halves when the flag is 1.
						API.iRet = API.IO_SSReadCard22(ref API.Rst, API.HeadPath, ref fpFlag, ref fpData[0]);
						if (API.iRet == 0)
						{
							API.IO_Notify(100);
							this.picHead.Image = this.GetFile(API.HeadPath);
							this.ShowContent();
							if (fpFlag == 1)
							{
								string hex = string.Empty;
								for (int i = 0; i < 512; i++)
								{
									hex = hex + fpData[i].ToString("X2") + " ";
								}
								this.txtInfo.Text = string.Concat(new string[]
								{
                                    this.txtInfo.Text, "\r\n\r\n", this.rm.GetString("g_info1"), "\r\n\r\n", hex
								});
								hex = string.Empty;
								for (int i = 512; i < fpData.Length; i++)
								{
									hex = hex + fpData[i].ToString("X2") + " ";
								}
								this.txtInfo.Text += "\r\n\r\n" + hex;
							}
						}
						else
						{
							this.txtInfo.Text = "IO_SSReadCard22 " + this.rm.GetString("g_txt33") + this.rm.GetString("g_txt34") + API.iRet.ToString();
						}
						fpData = null;
					}));
				}
				Thread.Sleep(100);
				lastState = state;
			}
		}
		//获取识别哪种类型
		private void cboCardType_SelectedIndexChanged(object sender, EventArgs e)
		{
			switch (this.cboCardType.SelectedIndex)
			{
			case 0:
				API.iCardType = 0;
				break;
			case 1:
				API.iCardType = 1;
				break;
			case 2:
				API.iCardType = 2;
				break;
			case 3:
				API.iCardType = 3;
				break;
			case 4:
				API.iCardType = 4;
				break;
			case 5:
				API.iCardType = 5;
				break;
			case 6:
				API.iCardType = 6;
				break;
			case 7:
				API.iCardType = 7;
				break;
			case 8:
				API.iCardType = 12;
				break;
			case 9:
				API.iCardType = 13;
				break;
			case 10:
				API.iCardType = 14;
				break;
			case 11:
				API.iCardType = 15;
				break;
			case 12:
				API.iCardType = 16;
				break;
			case 13:
				API.iCardType = 17;
				break;
			case 14:
				API.iCardType = 18;
				break;
			}
			API.WritePrivateProfileString("Setup", "CardType", API.iCardType.ToString(), API.FilePath);
		}
		//识别证件信息
		private void btnWHIdentify_Click(object sender, EventArgs e)
		{
			// Uses a local ret, so API.iRet keeps whatever value the previous handler left.
			int ret = -1;
			string whFile = Application.StartupPath + "/Result/WH_" + DateTime.Now.ToString("ddhhmmss") + ".bmp";
			this.Init();
			// Uses the white-light image (SCAN_COLOR_MODE) with a WH_ prefix, unlike
			// btnIdentifyFile, which uses IR.
			ret = API.IO_GetIDImage_File(API.SCAN_COLOR_MODE, API.iCardType, 100, whFile);
			if (ret == 0)
			{
				ret = API.IO_IdentifyCard_File(whFile, API.iCardType, null, ref API.Rst);
				if (ret == 0)
				{
					API.IO_Notify(100);
					this.ShowContent();
					this.picWH.Image = Image.FromFile(whFile);
				}
				else
				{
					this.txtInfo.Text = "IO_IdentifyCard_File " + this.rm.GetString("g_txt33") + this.rm.GetString("g_txt34") + ret.ToString();
				}
			}
			else
			{
				this.txtInfo.Text = "IO_GetIDImage_File " + this.rm.GetString("g_txt33") + this.rm.GetString("g_txt34") + ret.ToString();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.btnConnect = new Button();
			this.btnVersion = new Button();
			this.btnCalibrate = new Button();
			this.groupBox1 = new GroupBox();
			this.btnWHIdentify = new Button();
            this.chkAutoID2 = new CheckBox();
			this.chkAutoScan = new CheckBox();
			this.btnDistortCalibrate = new Button();
			this.btnDecodeBarcode = new Button();
			this.btnNotify = new Button();
			this.btnReadVIDPID = new Button();
			this.btnReadSam = new Button();
			this.btnCardornot = new Button();
			this.btnCheckRFID = new Button();
			this.btnReadID2_FP = new Button();
			this.btnReadID2 = new Button();
			this.btnIdentifyFile = new Button();
			this.btnIdentifyBufffer = new Button();
			this.btnGetImgFile = new Button();
			this.btnCaptureImage = new Button();
			this.btnGetIDResult = new Button();
			this.btnClose = new Button();
			this.txtInfo = new TextBox();
			this.picHead = new PictureBox();
			this.picWH = new PictureBox();
			this.picIR = new PictureBox();
			this.chkIR = new CheckBox();
			this.chkWH = new CheckBox();
			this.cboCardType = new ComboBox();
			this.labCardType = new Label();
			this.groupBox1.SuspendLayout();
			((ISupportInitialize)this.picHead).BeginInit();
			((ISupportInitialize)this.picWH).BeginInit();
			((ISupportInitialize)this.picIR).BeginInit();
			base.SuspendLayout();
			this.btnConnect.Location = new Point(19, 12);
			this.btnConnect.Name = "btnConnect";
			this.btnConnect.Size = new Size(111, 29);
			this.btnConnect.TabIndex = 0;
			this.btnConnect.Text = "button1";
			this.btnConnect.UseVisualStyleBackColor = true;
			this.btnConnect.Click += new EventHandler(this.btnConnect_Click);
			this.btnVersion.Location = new Point(150, 12);
			this.btnVersion.Name = "btnVersion";
			this.btnVersion.Size = new Size(111, 29);
			this.btnVersion.TabIndex = 1;
			this.btnVersion.Text = "button2";
			this.btnVersion.UseVisualStyleBackColor = true;
			this.btnVersion.Click += new EventHandler(this.btnVersion_Click);
			this.btnCalibrate.Location = new Point(6, 19);
			this.btnCalibrate.Name = "btnCalibrate";
			this.btnCalibrate.Size = new Size(111, 29);
			this.btnCalibrate.TabIndex = 2;
			this.btnCalibrate.Text = "button1";
			this.btnCalibrate.UseVisualStyleBackColor = true;
			this.btnCalibrate.Click += new EventHandler(this.btnCalibrate_Click);
			this.groupBox1.Controls.Add(this.btnWHIdentify);
			this.groupBox1.Controls.Add(this.chkAutoID2);
			this.groupBox1.Controls.Add(this.chkAutoScan);
			this.groupBox1.Controls.Add(this.btnDistortCalibrate);
			this.groupBox1.Controls.Add(this.btnDecodeBarcode);
			this.groupBox1.Controls.Add(this.btnNotify);
			this.groupBox1.Controls.Add(this.btnReadVIDPID);
			this.groupBox1.Controls.Add(this.btnReadSam);
			this.groupBox1.Controls.Add(this.btnCardornot);
			this.groupBox1.Controls.Add(this.btnCheckRFID);
			this.groupBox1.Controls.Add(this.btnReadID2_FP);
			this.groupBox1.Controls.Add(this.btnReadID2);
			this.groupBox1.Controls.Add(this.btnIdentifyFile);
			this.groupBox1.Controls.Add(this.btnIdentifyBufffer);
			this.groupBox1.Controls.Add(this.btnGetImgFile);
			this.groupBox1.Controls.Add(this.btnCaptureImage);
			this.groupBox1.Controls.Add(this.btnGetIDResult);
			this.groupBox1.Controls.Add(this.btnCalibrate);
			this.groupBox1.Location = new Point(13, 60);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(259, 419);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			this.btnWHIdentify.Location = new Point(137, 160);
			this.btnWHIdentify.Name = "btnWHIdentify";
			this.btnWHIdentify.Size = new Size(111, 29);
			this.btnWHIdentify.TabIndex = 17;
			this.btnWHIdentify.Text = "WH Identify File";
			this.btnWHIdentify.UseVisualStyleBackColor = true;
			this.btnWHIdentify.Click += new EventHandler(this.btnWHIdentify_Click);
			this.chkAutoID2.AutoSize = true;
			this.chkAutoID2.Location = new Point(137, 387);
            this.chkAutoID2.Name = "chkAutoID2";
			this.chkAutoID2.Size = new Size(80, 17);
			this.chkAutoID2.TabIndex = 16;
			this.chkAutoID2.Text = "checkBox2";
			this.chkAutoID2.UseVisualStyleBackColor = true;
            this.chkAutoID2.CheckedChanged += new EventHandler(this.chkAutoID2_CheckedChanged);
			this.chkAutoScan.AutoSize = true;
			this.chkAutoScan.Location = new Point(6, 387);
			this.chkAutoScan.Name = "chkAutoScan";
			this.chkAutoScan.Size = new Size(80, 17);
			this.chkAutoScan.TabIndex = 15;
			this.chkAutoScan.Text = "checkBox1";
			this.chkAutoScan.UseVisualStyleBackColor = true;
			this.chkAutoScan.CheckedChanged += new EventHandler(this.chkAutoScan_CheckedChanged);
			this.btnDistortCalibrate.Location = new Point(6, 338);
			this.btnDistortCalibrate.Name = "btnDistortCalibrate";
			this.btnDistortCalibrate.Size = new Size(111, 29);
			this.btnDistortCalibrate.TabIndex = 4;
			this.btnDistortCalibrate.Text = "button16";
			this.btnDistortCalibrate.UseVisualStyleBackColor = true;
			this.btnDistortCalibrate.Click += new EventHandler(this.btnDistortCalibrate_Click);
			this.btnDecodeBarcode.Location = new Point(137, 254);
			this.btnDecodeBarcode.Name = "btnDecodeBarcode";
			this.btnDecodeBarcode.Size = new Size(111, 29);
			this.btnDecodeBarcode.TabIndex = 14;
			this.btnDecodeBarcode.Text = "button15";
			this.btnDecodeBarcode.UseVisualStyleBackColor = true;
			this.btnDecodeBarcode.Click += new EventHandler(this.btnDecodeBarcode_Click);
			this.btnNotify.Location = new Point(6, 293);
			this.btnNotify.Name = "btnNotify";
			this.btnNotify.Size = new Size(111, 29);
			this.btnNotify.TabIndex = 13;
			this.btnNotify.Text = "button14";
			this.btnNotify.UseVisualStyleBackColor = true;
			this.btnNotify.Click += new EventHandler(this.btnNotify_Click);
			this.btnReadVIDPID.Location = new Point(137, 338);
			this.btnReadVIDPID.Name = "btnReadVIDPID";
			this.btnReadVIDPID.Size = new Size(111, 29);
			this.btnReadVIDPID.TabIndex = 12;
			this.btnReadVIDPID.Text = "button13";
			this.btnReadVIDPID.UseVisualStyleBackColor = true;
			this.btnReadVIDPID.Click += new EventHandler(this.btnReadVIDPID_Click);
			this.btnReadSam.Location = new Point(137, 208);
			this.btnReadSam.Name = "btnReadSam";
			this.btnReadSam.Size = new Size(111, 29);
			this.btnReadSam.TabIndex = 11;
			this.btnReadSam.Text = "button12";
			this.btnReadSam.UseVisualStyleBackColor = true;
			this.btnReadSam.Click += new EventHandler(this.btnReadSam_Click);
			this.btnCardornot.Location = new Point(137, 293);
			this.btnCardornot.Name = "btnCardornot";
			this.btnCardornot.Size = new Size(111, 29);
			this.btnCardornot.TabIndex = 10;
			this.btnCardornot.Text = "button11";
			this.btnCardornot.UseVisualStyleBackColor = true;
			this.btnCardornot.Click += new EventHandler(this.btnCardornot_Click);
			this.btnCheckRFID.Location = new Point(6, 254);
			this.btnCheckRFID.Name = "btnCheckRFID";
			this.btnCheckRFID.Size = new Size(111, 29);
			this.btnCheckRFID.TabIndex = 9;
			this.btnCheckRFID.Text = "button10";
			this.btnCheckRFID.UseVisualStyleBackColor = true;
			this.btnCheckRFID.Click += new EventHandler(this.btnCheckRFID_Click);
			this.btnReadID2_FP.Location = new Point(6, 208);
			this.btnReadID2_FP.Name = "btnReadID2_FP";
			this.btnReadID2_FP.Size = new Size(111, 29);
			this.btnReadID2_FP.TabIndex = 8;
			this.btnReadID2_FP.Text = "button9";
			this.btnReadID2_FP.UseVisualStyleBackColor = true;
			this.btnReadID2_FP.Click += new EventHandler(this.btnReadID2_FP_Click);
			this.btnReadID2.Location = new Point(6, 160);
			this.btnReadID2.Name = "btnReadID2";
			this.btnReadID2.Size = new Size(111, 29);
			this.btnReadID2.TabIndex = 4;
			this.btnReadID2.Text = "button8";
			this.btnReadID2.UseVisualStyleBackColor = true;
			this.btnReadID2.Click += new EventHandler(this.btnReadID2_Click);
			this.btnIdentifyFile.Location = new Point(137, 113);
			this.btnIdentifyFile.Name = "btnIdentifyFile";
			this.btnIdentifyFile.Size = new Size(111, 29);
			this.btnIdentifyFile.TabIndex = 7;
			this.btnIdentifyFile.Text = "button7";
			this.btnIdentifyFile.UseVisualStyleBackColor = true;
			this.btnIdentifyFile.Click += new EventHandler(this.btnIdentifyFile_Click);
			this.btnIdentifyBufffer.Location = new Point(6, 113);
			this.btnIdentifyBufffer.Name = "btnIdentifyBufffer";
			this.btnIdentifyBufffer.Size = new Size(111, 29);
			this.btnIdentifyBufffer.TabIndex = 6;
			this.btnIdentifyBufffer.Text = "button6";
			this.btnIdentifyBufffer.UseVisualStyleBackColor = true;
			this.btnIdentifyBufffer.Click += new EventHandler(this.btnIdentifyBufffer_Click);
			this.btnGetImgFile.Location = new Point(137, 68);
			this.btnGetImgFile.Name = "btnGetImgFile";
			this.btnGetImgFile.Size = new Size(111, 29);
			this.btnGetImgFile.TabIndex = 5;
			this.btnGetImgFile.Text = "button5";
			this.btnGetImgFile.UseVisualStyleBackColor = true;
			this.btnGetImgFile.Click += new EventHandler(this.btnGetImgFile_Click);
			this.btnCaptureImage.Location = new Point(6, 68);
			this.btnCaptureImage.Name = "btnCaptureImage";
			this.btnCaptureImage.Size = new Size(111, 29);
			this.btnCaptureImage.TabIndex = 4;
			this.btnCaptureImage.Text = "button4";
			this.btnCaptureImage.UseVisualStyleBackColor = true;
			this.btnCaptureImage.Click += new EventHandler(this.btnCaptureImage_Click);
			this.btnGetIDResult.Location = new Point(137, 19);
			this.btnGetIDResult.Name = "btnGetIDResult";
			this.btnGetIDResult.Size = new Size(111, 29);
			this.btnGetIDResult.TabIndex = 4;
			this.btnGetIDResult.Text = "button3";
			this.btnGetIDResult.UseVisualStyleBackColor = true;
			this.btnGetIDResult.Click += new EventHandler(this.btnGetIDResult_Click);
			this.btnClose.Location = new Point(19, 499);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new Size(111, 29);
			this.btnClose.TabIndex = 15;
			this.btnClose.Text = "button17";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new EventHandler(this.btnClose_Click);
			this.txtInfo.Location = new Point(293, 79);
			this.txtInfo.Multiline = true;
			this.txtInfo.Name = "txtInfo";
			this.txtInfo.ReadOnly = true;
			this.txtInfo.ScrollBars = ScrollBars.Vertical;
			this.txtInfo.Size = new Size(349, 449);
			this.txtInfo.TabIndex = 16;
			this.picHead.Location = new Point(830, 27);
			this.picHead.Name = "picHead";
			this.picHead.Size = new Size(94, 115);
			this.picHead.SizeMode = PictureBoxSizeMode.StretchImage;
			this.picHead.TabIndex = 18;
			this.picHead.TabStop = false;
			this.picWH.Location = new Point(660, 161);
			this.picWH.Name = "picWH";
			this.picWH.Size = new Size(264, 170);
			this.picWH.SizeMode = PictureBoxSizeMode.StretchImage;
			this.picWH.TabIndex = 19;
			this.picWH.TabStop = false;
			this.picIR.Location = new Point(660, 358);
			this.picIR.Name = "picIR";
			this.picIR.Size = new Size(264, 170);
			this.picIR.SizeMode = PictureBoxSizeMode.StretchImage;
			this.picIR.TabIndex = 20;
			this.picIR.TabStop = false;
			this.chkIR.AutoSize = true;
			this.chkIR.Location = new Point(660, 32);
			this.chkIR.Name = "chkIR";
			this.chkIR.Size = new Size(80, 17);
			this.chkIR.TabIndex = 21;
			this.chkIR.Text = "checkBox1";
			this.chkIR.UseVisualStyleBackColor = true;
			this.chkIR.CheckedChanged += new EventHandler(this.chkIR_CheckedChanged);
			this.chkWH.AutoSize = true;
			this.chkWH.Location = new Point(660, 60);
			this.chkWH.Name = "chkWH";
			this.chkWH.Size = new Size(80, 17);
			this.chkWH.TabIndex = 22;
			this.chkWH.Text = "checkBox2";
			this.chkWH.UseVisualStyleBackColor = true;
			this.chkWH.CheckedChanged += new EventHandler(this.chkWH_CheckedChanged);
			this.cboCardType.FormattingEnabled = true;
			this.cboCardType.Location = new Point(389, 27);
			this.cboCardType.Name = "cboCardType";
			this.cboCardType.Size = new Size(253, 21);
			this.cboCardType.TabIndex = 23;
			this.cboCardType.SelectedIndexChanged += new EventHandler(this.cboCardType_SelectedIndexChanged);
			this.labCardType.AutoSize = true;
			this.labCardType.Location = new Point(290, 27);
			this.labCardType.Name = "labCardType";
			this.labCardType.Size = new Size(65, 13);
			this.labCardType.TabIndex = 24;
			this.labCardType.Text = "CardType：";
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(936, 547);
			base.Controls.Add(this.labCardType);
			base.Controls.Add(this.cboCardType);
			base.Controls.Add(this.chkWH);
			base.Controls.Add(this.chkIR);
			base.Controls.Add(this.picIR);
			base.Controls.Add(this.picWH);
			base.Controls.Add(this.picHead);
			base.Controls.Add(this.txtInfo);
			base.Controls.Add(this.btnClose);
			base.Controls.Add(this.groupBox1);
			base.Controls.Add(this.btnVersion);
			base.Controls.Add(this.btnConnect);
			base.MaximizeBox = false;
			base.Name = "frmIDC_V";
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "IDC_V";
			base.Load += new EventHandler(this.frmIDC_V_Load);
			base.FormClosing += new FormClosingEventHandler(this.frmIDC_V_FormClosing);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((ISupportInitialize)this.picHead).EndInit();
			((ISupportInitialize)this.picWH).EndInit();
			((ISupportInitialize)this.picIR).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
