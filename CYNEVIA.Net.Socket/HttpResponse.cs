/*
 * Pairs a command number with a payload of type T.
 */
namespace CYNEVIA.Net.Socket
{
    public class HttpResponse<T>
    {
        public int Command { get; set; }
        public T CommandData { get; set; }
    }
}
