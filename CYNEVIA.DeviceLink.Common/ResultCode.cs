/*
 * Named success and failure codes. ResultData.Code is a plain int, and the tests also see other
 * values such as 3 and -1.
 */
namespace CYNEVIA.DeviceLink.Common
{
    public enum ResultCode
    {
        success = 0,
        failed = 1
    }
}
