/*
 * Common return shape of the helpers: a numeric code, a message, and a string payload, often JSON.
 */
namespace CYNEVIA.DeviceLink.Common
{
    /// <summary>
    /// 接口返回结果
    /// </summary>
    public class ResultData
    {
        public int Code { get; set; }
        public string Msg { get; set; }
        public string Result { get; set; }
    }
}
