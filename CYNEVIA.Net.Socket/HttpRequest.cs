/*
 * POST body shape; DoPost reads only Command from it to choose a handler.
 */
namespace CYNEVIA.Net.Socket
{
    public class HttpRequest<T>
    {
        public int Command { get; set; }
        public T CommandData { get; set; }
    }
}
