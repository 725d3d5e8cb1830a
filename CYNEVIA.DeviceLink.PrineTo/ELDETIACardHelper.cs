/*
 * Reads an identifier from a serial-port card reader through native calls, choosing the port and
 * reporting a coded result. ReadCard starts with the configured port, or the first listed one, and
 * tries it once. On failure it walks every listed port and saves the first one that works back to
 * configuration. Each attempt runs ReadCardInternal, which initializes the device unless the
 * previous status was 0 or 3, then calls GetResult, and always releases the port afterwards.
 * GetResult maps the native status to a message and plays a sound, keeping the last value and
 * status in instance fields for the next attempt.
 */
using CYNEVIA.DeviceLink.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace CYNEVIA.DeviceLink.PrineTo
{
    public class ELDETIACardHelper
    {
        /// <summary>
        /// Static, so it is shared by every instance; ReadCard sets it before each attempt, and
        /// Init, GetResult and the release all read it.
        /// </summary>
        private static byte _comNo = 0;
        /// <summary>
        /// Builds a new helper on each access, so a helper obtained here starts with
        /// _lastReturnCode at -1 and always initializes the device on its first read.
        /// </summary>
        public static ELDETIACardHelper Instance
        {
            get
            {
                return new ELDETIACardHelper();
            }
        }
        /// <summary>
        /// Last value read with status 0; GetResult compares against it to choose one or three
        /// sounds, and clears it on status 3.
        /// </summary>
        string _lastResult = string.Empty;

        /// <summary>
        /// Status of the previous GetResult; -1 before any read, which forces Init on the first
        /// attempt.
        /// </summary>
        int _lastReturnCode = -1;

        string _configPortKey = "IplugPrineTo_ELDETIACardHelper_Port";
        /// <summary>
        /// 初始化读卡插件
        /// </summary>
        /// <returns></returns>
        private ResultData Init()
        {
            try
            {
                // 初始化串口
                int initResult = ELDETIACardSDK.JSIS2_Init(_comNo);

                LogHelper.Debug($"初始化读卡设备，端口为{_comNo}，初始化串口JSSTCardSDK.JSIS2_Init()结果：{initResult}");
                // Init's own return value is only logged; success is decided by this status, where
                // 0 means initialized.
                int returnResult = ELDETIACardSDK.JSIS2_GetReturnResult();
                LogHelper.Debug($"初始化读卡设备，ELDETIACardSDK.JSIS2_GetReturnResult()结果为：{returnResult}");

                string msg = string.Empty;
                if (returnResult == 0)
                {
                    msg = "初始化成功";
                }
                else
                {
                    IntPtr initData = ELDETIACardSDK.JSIS2_GetReturnValue();
                    // Decoded as ANSI here, whereas GetResult decodes the same call's pointer as
                    // UTF-16; a null or empty string falls back to a fixed message.
                    string res = Marshal.PtrToStringAnsi(initData);
                    msg = string.IsNullOrEmpty(res) ? "读卡器初始化失败，请检查设备连接和驱动。" : res;
                    LogHelper.Debug($"初始化读卡设备，ELDETIACardSDK.JSIS2_GetReturnValue()结果为：{msg}");
                }
                // Code carries the native status unchanged, so any nonzero value makes
                // ReadCardInternal return before reading.
                return new ResultData() { Code = returnResult, Msg = msg };
            }
            catch (COMException comex)
            {
                LogHelper.Error(comex);
                // Both handlers report Code -1, which ReadCard treats like any other failure
                // before moving to the next port.
                return new ResultData { Code = -1, Msg = "COM返回异常：1、检查COM连接 2、检查COM组件是否注册" };
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return new ResultData { Code = -1, Msg = ex.Message };
            }

        }

        public ResultData ReadCard()
        {
            _comNo = Configuration.ComPort4PrineTo;

            // Port numbers become bytes to match the native COM parameter; Convert.ToByte throws
            // for values above 255.
            List<byte> comlist = ComHelper.GetComList().ConvertAll<byte>(Convert.ToByte);

            if (comlist.Count > 0)
            {
                string strComList = string.Empty;
                comlist.ForEach(x =>
                {
                    strComList += x.ToString() + ",";
                });
                LogHelper.Debug($"获取到串口列表：{strComList}");

                // A saved port that is no longer listed is replaced by the first listed one for
                // the initial attempt.
                if (!comlist.Contains(_comNo))
                {
                    _comNo = comlist[0];
                }
            }
            else
            {
                return new ResultData { Code = -1000, Msg = $"读卡失败，未获取到串口信息，请检查设备是否连接或驱动是否安装。" };
            }
            LogHelper.Debug($"读卡器尝试上次成功端口{_comNo}");

            var result = ReadCardInternal();
            // Codes 0 (read) and 3 (no card or unchanged) both count as a working port; this path
            // does not write the port back to configuration.
            if (result.Code == 0 || result.Code == 3)
            {
                LogHelper.Debug($"------读卡器【接口最终返回结果】：{ConvertHelper.GetStringByObject(result)}------------");
                return result;
            }
            else
            {
                // Example: with list 3,5 and saved port 7, the first try is on 3. If that returns
                // 2, the loop tries 3 again and then 5, and if 5 returns 0, port 5 is saved and
                // returned.
                result = new ResultData();
                for (int i = 0; i < comlist.Count; i++)
                {
                    System.Threading.Thread.Sleep(10);
                    _comNo = comlist[i];
                    LogHelper.Debug($"读卡器尝试端口{_comNo}");
                    result = ReadCardInternal();

                    LogHelper.Debug($"------读卡器SDK在当前端口{_comNo}返回结果：{ConvertHelper.GetStringByObject(result)}------------");

                    //当前端口读成功或者无卡操作成功

                    if (result.Code == 0 || result.Code == 3)
                    {
                        Configuration.ComPort4PrineTo = _comNo;
                        LogHelper.Debug($"读卡成功，保存端口{_comNo}");
                        LogHelper.Debug($"------读卡器【接口最终返回结果】：{ConvertHelper.GetStringByObject(result)}------------");

                        return result;
                    }
                    else
                    {
                        // Returning here on code 2 at the last port gives the same result as
                        // leaving the loop, which also returns the last attempt's result.
                        if (i == comlist.Count - 1 && result.Code == 2)
                        {
                            LogHelper.Debug($"------读卡器【接口最终返回结果】：{ConvertHelper.GetStringByObject(result)}------------");
                            return result;//通讯错误,最后一个串口，返回
                        }
                    }

                }
                LogHelper.Debug($"------读卡器【接口最终返回结果】：{ConvertHelper.GetStringByObject(result)}------------");

                // Reached only when every listed port failed; carries the last port's result.
                return result;
            }
        }

        private ResultData ReadCardInternal()
        {
            try
            {
                //如果上次读卡返回的代码是读取成功0或无卡/卡无变化3,就不执行初始化了
                ResultData result = new ResultData();
                LogHelper.Debug($"------读卡器，上次读卡返回码：{_lastReturnCode}------------");
                // Init is skipped after a status of 0 or 3, even though the finally block released
                // the port after that earlier read.
                if (_lastReturnCode != 0 && _lastReturnCode != 3)
                    result = Init();

                // When Init is skipped, this check passes only if a new ResultData has Code 0.
                if (result.Code != 0)
                    return result;

                return GetResult();
            }
            catch (COMException comex)
            {
                LogHelper.Error(comex);
                return new ResultData { Code = -1, Msg = $"与设备通信出现异常，请稍后重试" };
            }
            catch (Exception ex)
            {
                LogHelper.Error($"ELDETIACardHelper.ReadCardInternal() Exception: ", ex);
                return new ResultData { Code = -1, Msg = ex.Message };
            }
            finally
            {
                // The release runs after every attempt, successful or not; its own failure is only
                // logged, so it cannot replace the result being returned.
                try
                {
                    ELDETIACardSDK.JSIS2_Release(_comNo);
                }
                catch (Exception ex)
                {
                    LogHelper.Error("释放串口资源JSSTCardSDK.JSIS2_Release()异常：" + ex);
                }
            }
        }

        private ResultData GetResult()
        {
            ResultData result = new ResultData();

            // This integer is only logged; the value and status come from the two calls that
            // follow, in this order.
            int idNo = ELDETIACardSDK.JSIS2_GetIDNO(_comNo);

            LogHelper.Debug($"ELDETIACardSDK.JSIS2_GetIDNO() 结果为：{idNo}");

            IntPtr valuePtr = ELDETIACardSDK.JSIS2_GetReturnValue();

            // Decoded as UTF-16; used as the result only when the status is 0.
            string value = Marshal.PtrToStringUni(valuePtr);
            LogHelper.Debug("ELDETIACardSDK.JSIS2_GetReturnValue() 结果为：" + value);

            result.Code = ELDETIACardSDK.JSIS2_GetReturnResult();
            LogHelper.Debug($"ELDETIACardSDK.JSIS2_GetReturnResult() 结果为：{result.Code}");

            switch (result.Code)
            {
                case 0:
                    result.Msg = "读取成功";
                    // A value that is new or differs from the last one plays one sound and is
                    // remembered; reading the same value again plays three sounds.
                    result.Result = value;
                    // 播放语音
                    if (_lastResult == string.Empty || value != _lastResult)
                    {
                        ELDETIACardSDK.JSIS2_SpeakOne(_comNo);
                        _lastResult = value;
                    }
                    else
                    {
                        ELDETIACardSDK.JSIS2_SpeakThree(_comNo);
                    }
                    break;
                case 1:
                    result.Msg = "请检查设备是否正常连接";
                    break;
                case 2:
                    result.Msg = "通信失败或未检测到卡";
                    break;
                case 3:
                    // No card: three sounds, and clearing _lastResult makes the next successful
                    // read play one sound even for the same card.
                    ELDETIACardSDK.JSIS2_SpeakThree(_comNo);
                    _lastResult = string.Empty;
                    result.Msg = "无卡或卡无变化";
                    break;
                case 4:
                    result.Msg = "参数错误";
                    break;
                default:
                    result.Msg = "未知错误，请稍后再试";
                    break;
            }
            // Stored for every status, so the next ReadCardInternal skips Init only when this was
            // 0 or 3.
            _lastReturnCode = result.Code;
            return result;
        }
    }

    /// <summary>
    /// IC发卡读卡器
    /// </summary>
    internal class ELDETIACardSDK
    {
        /// <summary>
        /// 初始化串口打开设备
        /// </summary>
        /// <param name="COM"></param>
        /// <returns></returns>
        [DllImport("libs\\PrineTo\\PrineTo.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "JSIS2_Init")]
        public static extern int JSIS2_Init(byte COM);

        /// <summary>
        /// 释放端口和声音播放接口
        /// </summary>
        [DllImport("libs\\PrineTo\\PrineTo.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "JSIS2_Release")]
        public static extern void JSIS2_Release(byte COM);

        /// <summary>
        /// 播放一次声音
        /// </summary>
        /// <param name="COM"></param>
        /// <returns></returns>
        [DllImport("libs\\PrineTo\\PrineTo.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "JSIS2_SpeakOne")]
        public static extern int JSIS2_SpeakOne(byte COM);

        /// <summary>
        /// 播放三次声音
        /// </summary>
        /// <param name="COM"></param>
        /// <returns></returns>
        [DllImport("libs\\PrineTo\\PrineTo.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "JSIS2_SpeakThree")]
        public static extern int JSIS2_SpeakThree(byte COM);

        /// <summary>
        /// 发卡或读卡
        /// </summary>
        [DllImport("libs\\PrineTo\\PrineTo.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "JSIS2_GetIDNO")]
        public static extern int JSIS2_GetIDNO(byte COM);

        /// <summary>
        /// 获取状态
        /// </summary>
        [DllImport("libs\\PrineTo\\PrineTo.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "JSIS2_GetReturnResult")]
        public static extern int JSIS2_GetReturnResult();

        /// <summary>
        /// 获取结果
        /// </summary>
        [DllImport("libs\\PrineTo\\PrineTo.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = "JSIS2_GetReturnValue")]
        public static extern IntPtr JSIS2_GetReturnValue();
    }
}
