/*
 * Holds the process-wide static registries that HttpServer fills at construction and
 * GeneralHttpServer reads on each request: handlers keyed by Command number, and controllers keyed
 * by their simple class name. In both, the first registration for a key is kept and later
 * duplicates are ignored silently, so two controller classes with the same name in different
 * namespaces leave only one registered.
 */
using System.Collections.Generic;

namespace CYNEVIA.Net.Socket
{
    public class HttpHandlerMapping
    {
        private static Dictionary<int, IHttpHandler> handlerMapping = new Dictionary<int, IHttpHandler>();

        public static Dictionary<int, IHttpHandler> Mappings
        {
            get { return handlerMapping; }
        }

        public static void AddHandler(IHttpHandler handler)
        {
            if (!handlerMapping.ContainsKey(handler.Command))
            {
                handlerMapping.Add(handler.Command, handler);
            }
        }


        private static Dictionary<string, IController> controllerMapping = new Dictionary<string, IController>();

        public static Dictionary<string, IController> ControllerMappings
        {
            get { return controllerMapping; }
        }

        public static void AddController(IController controller)
        {
            var name = controller.GetType().Name;
            if (!ControllerMappings.ContainsKey(name))
            {
                ControllerMappings.Add(name, controller);
            }
        }
    }
}
