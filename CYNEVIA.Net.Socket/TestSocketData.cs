/*
 * Data class holding a single Name string.
 */
namespace CYNEVIA.Net.Socket
{
    public class TestSocketData
    {
        public string Name { get; set; }
    }
}
