/*
 * Declares the managed side of a native scanner library: a fixed-layout result record, shared
 * constants and static state, and P/Invoke entry points into Lib\ScanDll.dll plus three kernel32
 * helpers. The recognition calls fill a SYSCAN_RST passed by ref, so the record's field order and
 * byte lengths must match what the library writes. The image, fingerprint and barcode calls pass
 * buffers as ref byte, so the library receives the address of a buffer that the caller owns. The
 * static fields Rst, iRet, conn and iCardType are shared by the whole process and have no locking.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace IDC_V_Sample
{
    /// <summary>
    /// Has only static members and constants, so no instance is ever needed.
    /// </summary>
    class API
    {
        /// <summary>
        /// A C# struct uses sequential layout by default, so the fields sit back to back in
        /// declaration order. Every field is a byte array, so there is no padding and the record is
        /// 3018 bytes (40+100+100+10+...+200). Adding, removing or resizing a field shifts every
        /// later offset.
        /// </summary>
        public struct SYSCAN_RST
        {
            /// <summary>
            /// ByValArray with SizeConst embeds a fixed-length array inline rather than a pointer.
            /// Values come back as raw bytes, so the caller must decode them to text with a
            /// suitable encoding.
            /// </summary>
            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] name;

            [MarshalAs(UnmanagedType.ByValArray,
            SizeConst = 100)]
            public byte[] SurnameCH;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 100)]
            public byte[] nameCH;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] sex;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] Gender;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] birthday;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] people;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] signdate;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] validterm;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 200)]
            public byte[] address;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] number;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] organs;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 100)]
            public byte[] SurnameEN;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 100)]
            public byte[] nameEN;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] ENfullname;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 200)]
            public byte[] Nationality;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 100)]
            public byte[] id;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 50)]
            public byte[] Leavetime;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 100)]
            public byte[] placeCH;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 100)]
            public byte[] placeEN;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 100)]
            public byte[] BirthplaceCH;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 100)]
            public byte[] BirthplaceEN;

            /// <summary>
            /// The three szCode fields are the largest at 256 bytes each, which is 768 of the
            /// record's 3018 bytes.
            /// </summary>
            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] szCodeOne;

            
            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] szCodeTwo;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] szCodeThree;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] Permitnumber_number;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 200)]
            public byte[] Vocational;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 100)]
            public byte[] DocumentsCategory;

            [MarshalAs(
            UnmanagedType.ByValArray, SizeConst = 200)]
            public byte[] Other;
        }

        //设备名
        public const String DeviceName = "IDC_V";
        //配置文件
        public const String FilePath = @"ini\sysSetup.ini";
        //头像文件
        public const String HeadPath = "picture.bmp";


        //返回图像类型
        public const int SCAN_COLOR_MODE = 1;
        public const int SCAN_GRAY_MODE = 2;
        //图像大小
        public const int IMAGEWIDTH = 1280;
        /// <summary>
        /// One frame at these sizes is 1280 × 1024 = 1,310,720 pixels.
        /// </summary>
        public const int IMAGEHEIGHT = 1024;

        //识读结果
        public static SYSCAN_RST Rst = new SYSCAN_RST();

        //二维码，一维码类型
        public const int BARCODE_D1 = 0x01;      //一维码
        public const int BARCODE_GM = 0x02;       //港澳通行证
        public const int BARCODE_QR = 0x04;       //二维码				
        public const int BARCODE_PDF417 = 0x08;   //PDF417
        public const int BARCODE_DM = 0x10;       //DM
        /// <summary>
        /// Each code is a separate bit, so this sum equals a bitwise OR: 0x02 + 0x04 + 0x08 = 0x0E
        /// (14). It leaves out BARCODE_D1 and BARCODE_DM. Adding the same flag twice would carry
        /// into another bit rather than set it once.
        /// </summary>
        public const int BARCODE = BARCODE_GM + BARCODE_QR + BARCODE_PDF417; //通用识别--识别港澳通行证、二维码和PDF417

        /// <summary>
        /// Starts at 0. Like the other static fields, it is one value seen by every caller.
        /// </summary>
        public static int iCardType = 0;
        //存储扫描、识读操作返回值
        public static int iRet = 0;
        //是否连接标记
        public static Boolean conn = false;


        //库函数声明
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_HasScanner(string DeviceName, IntPtr Handle); //打开设备
        /// <summary>
        /// With the default ANSI marshalling, the four file names go in as char* strings, and the
        /// record is passed by address so the library can fill it.
        /// </summary>
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_GetIDResult(int lCardType, string szOutPutFileName_IR, string szOutPutFileName_HR, string szPhotoFileName_IR, string szPhotoFileName_HR, int lCompressRet, ref API.SYSCAN_RST pstRst); //获取识读信息
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_GetRFIDState(); //获取射频模块状态
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_CreateCalibrateData(); //获取灰度标准文件组
        /// <summary>
        /// A Boolean parameter is marshalled by default as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_WriteCalibData(Boolean bBK);//应用灰度标准

        /// <summary>
        /// The bool return is read as a 4-byte Win32 BOOL, so any nonzero native value becomes
        /// true.
        /// </summary>
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern bool IO_StartRFID(); //开启射频模块
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern bool IO_StopRFID(); //关闭射频模块


        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_SelectCard(); //使能射频读卡器模块
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_SearchCard(); //寻卡模块
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_ReadCard(ref SYSCAN_RST pstRst); //获取电子证件识读信息

        /// <summary>
        /// ref byte passes the address of a single byte. Callers therefore pass the first element
        /// of an array, and that array must be large enough for whatever fingerprint data the
        /// library writes after it.
        /// </summary>
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_ReadCard2(ref SYSCAN_RST pstRst, ref int pFPFlag, ref byte pFP); //获取电子证件识读信息,获取指纹模板数据

        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_SSReadCard(ref SYSCAN_RST pstRst); //一键式射频读卡

        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_SSReadCard2(ref SYSCAN_RST pstRst, String pImgHeadFile); //一键式射频读卡

        /// <summary>
        /// Combines a read into the record, a head image file name, and the same flag and buffer
        /// pair as IO_ReadCard2.
        /// </summary>
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_SSReadCard22(ref SYSCAN_RST pstRst, String pHeadImg, ref int pFPFlag, ref byte pFP); //一键式射频读卡,获取指纹模板

        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_GetDevTopState(); //取设备板顶状态
        /// <summary>
        /// Binds to a separate export without the IO_ prefix, distinct from IO_GetRFIDState.
        /// </summary>
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int GetRFIDState();//获取射频模块状态


        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_GetIDImage_File(int lImageType, int lCardType, int lCompressRet, String szfileOutPut);//保存证件识读后的图片

        /// <summary>
        /// Returns void, so the caller gets no status from this call, nor from the other Notify
        /// calls.
        /// </summary>
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern void IO_Notify(int time);//声光提示

        [DllImport(@"Lib\ScanDll.dll")]
        public static extern void IO_NotifyLight(int time);//灯光提示

        [DllImport(@"Lib\ScanDll.dll")]
        public static extern void IO_NotifyBeep(int time);//声音提示

        /// <summary>
        /// The library writes both IDs back through the two int references.
        /// </summary>
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern void IO_GetVidPid(ref int pVid, ref int pPid);//读设备的vid,pid

        /// <summary>
        /// pMsg is the first byte of a caller buffer, and pLen is passed by reference next to it.
        /// </summary>
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_ReadSAMID(ref Byte pMsg,ref  int pLen);//读取SAM卡初始化信息


        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_DecodeBarcode(int lBType, int lPaperType, String pIRImgFile, String pWHImgFile, String pUVImgFile, int lJpgQuality, ref String pBType, ref String pBResult, ref String pBlen);//条码图片文件解码

        /// <summary>
        /// There are five buffer and length pairs, in the same order as the BARCODE_* bits: D1, GM,
        /// QR, PDF417 and DM. Each buffer is passed as the address of its first element.
        /// </summary>
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_DecodeBarcode2(int lBType, int lPaperType, 
            String pIRImgFile, String pWHImgFile,  int lJpgQuality, 
            ref Byte pBuf1D, ref int pBuf1dLen, ref Byte pBufGM, ref int pbufGMLen,
            ref Byte pBufQR, ref int pBufQRlen, ref Byte pBufPDF417, ref int pBufPDF417Len,
            ref Byte pBufDM, ref int pBufDMLen);//条码图片文件解码得到条码数据

        /// <summary>
        /// The library name has no extension here. The runtime appends .dll when it probes, so this
        /// resolves to the same library as the other imports.
        /// </summary>
        [DllImport(@"Lib\ScanDll")]
        public static extern int IO_GetBarcodeResult(ref String pBuf, ref String pType, ref String pLen,
        ref Byte pBuf1D, ref int pBuf1dLen, ref Byte pBufGM, ref int pBufGMLen,
        ref Byte pBufQR, ref int pBufQRLen, ref Byte pBufPDF417, ref int pBufPDF417Len,
        ref Byte pBufDM, ref int pBufDMLen);

        /// <summary>
        /// Takes the pixel buffer by address together with its width, height and bit count. The
        /// buffer must therefore cover width × height pixels at that bit depth.
        /// </summary>
        [DllImport(@"Lib\ScanDll")]
        public static extern int IO_SaveImgFile(String szFile, ref byte pImg, int lWidth, int LHeight, int LbitCount, int lJPEG_QUALITY);//图像裸数据流保存为jpg，jpge的jpg也行
        

        /// <summary>
        /// Each image buffer is paired with its own size argument, lirSize and lwhSize.
        /// </summary>
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_CaptureImage(ref Byte pIR, int lirSize, ref Byte pWH, int lwhSize);//拍照

        /// <summary>
        /// The result buffer is passed by address, and the width and height of the result come back
        /// through rst_w and rst_h.
        /// </summary>
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_ProcessImage(ref Byte pSrc, int lImageType, int lCardType, ref Byte pst, ref int rst_w, ref int rst_h); //核制图像获取识读图

        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_IdentifyCard_Buff(ref Byte pImageBuff, int lWidth, int lHeight, int lImageType, int lCardType, ref SYSCAN_RST pstRst); //图像buff识读信息

        /// <summary>
        /// Uses the same pattern as IO_ProcessImage: a caller-owned output buffer, with its
        /// dimensions returned by reference.
        /// </summary>
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_GetIDImage_Buff(int lImageType, int lCardType, ref Byte pRst, ref int rst_w, ref int rst_h); //支持图像的红外、白光、紫外通道

        /// <summary>
        /// Works from an image file path instead of a buffer, and fills the record by reference
        /// like the other identify calls.
        /// </summary>
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern int IO_IdentifyCard_File(String szFileIn, int lCardType, String szPhotoOut, ref SYSCAN_RST pstRst); //图像文件识读信息

        [DllImport(@"Lib\ScanDll.dll")]
        public static extern void IO_PutAny(Boolean bFlag);

        /// <summary>
        /// Takes no arguments and returns nothing, so its outcome cannot be checked from here.
        /// </summary>
        [DllImport(@"Lib\ScanDll.dll")]
        public static extern void IO_CloseScanner(); //关闭扫描器


        //API存储函数
        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(string lpapplicationname, string lpkeyname,
           string lpdefault, StringBuilder lpreturnedstring, int nsize, string lpfilename);
        /// <summary>
        /// Pairs with GetPrivateProfileString, above, which reads into a StringBuilder whose
        /// capacity should be at least nsize characters.
        /// </summary>
        [DllImport("kernel32")]
        public static extern int WritePrivateProfileString(string lpapplicationname, string lpkeyname,
           string lpstring, string lpfilename);
        /// <summary>
        /// Blocks the calling thread. If it is called on the UI thread, the form stops handling
        /// messages for that time.
        /// </summary>
        [DllImport("kernel32")]
        public static extern void Sleep(int dwMilliseconds);//单位毫秒


    }


}
