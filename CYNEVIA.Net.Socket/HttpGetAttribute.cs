/*
 * Marks a method for GET dispatch; ActionName replaces the method name when matching URLs.
 */
namespace CYNEVIA.Net.Socket
{
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public class HttpGetAttribute : System.Attribute
    {
        public string ActionName { get; set; }
    }
}
