/*
 * Command is the registry key; DoHandler gets the raw JSON body and returns the response object.
 */
namespace CYNEVIA.Net.Socket
{
    public interface IHttpHandler
    {
        int Command { get; set; }

        object DoHandler(string json);
    }
}
