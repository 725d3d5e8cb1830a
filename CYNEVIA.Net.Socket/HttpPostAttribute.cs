/*
 * Method attribute carrying an ActionName, shaped like HttpGetAttribute.
 */
namespace CYNEVIA.Net.Socket
{
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public class HttpPostAttribute : System.Attribute
    {
        public string ActionName { get; set; }
    }
}
