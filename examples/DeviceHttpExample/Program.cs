/*
 * Example host for the camera, transit-card and card-reader helpers over HTTP. DeviceController's
 * public methods answer GET requests, and EchoHandler answers POST bodies whose Command is 1. Main
 * starts the server, blocks on the console until Enter is pressed, and then stops the server.
 */
using System;
using CYNEVIA.DeviceLink.Camera;
using CYNEVIA.DeviceLink.CityCard;
using CYNEVIA.DeviceLink.Common;
using CYNEVIA.DeviceLink.PrineTo;
using CYNEVIA.Net.Socket;

namespace DeviceHttpExample
{
    /// <summary>
    /// Serves the device helpers over HTTP on the port given on the command line until Enter.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            // args[0] must be a port number. With no argument, or one that is not a number, this
            // line throws before anything listens.
            GeneralHttpServer server = new GeneralHttpServer(int.Parse(args[0]));
            // ListenAsync returns without blocking (the tests send requests right after it), so
            // ReadLine is what keeps the process serving.
            server.ListenAsync();
            Console.WriteLine($"Listening on port {args[0]}; press Enter to stop.");
            Console.ReadLine();
            server.Stop();
        }
    }

    /// <summary>
    /// GET /Action?name=value; action names are unique across all controllers.
    /// </summary>
    public class DeviceController : IController
    {
        /// <summary>
        /// Each controller object makes its own camera and transit-card helpers, while the card
        /// reader goes through the shared ELDETIACardHelper.Instance.
        /// </summary>
        private readonly ICameraHelper camera = new CameraHelper();
        private readonly ICityCardHelper cityCard = new CityCardHelper();

        public ResultData CameraList() { return camera.GetCameraList(); }
        /// <summary>
        /// Query values are converted to the parameter types, so
        /// /CameraStart?cameraId=0&amp;holdtime=5 calls Start(0, 5).
        /// </summary>
        public ResultData CameraStart(int cameraId, int holdtime) { return camera.Start(cameraId, holdtime); }
        public ResultData CameraImage() { return camera.GetImage(); }
        public ResultData CameraStop() { return camera.Stop(); }

        public ResultData CityCardConfig() { return cityCard.GetCityCardConfig(); }
        public ResultData CityCardInit(bool enabled, string parkUserCode, string serviceCompanyCode, string deviceNo, int posSerialPortNo, int posBaudRate)
        {
            return cityCard.InitCityCard(enabled, parkUserCode, serviceCompanyCode, deviceNo, posSerialPortNo, posBaudRate);
        }
        public ResultData CityCardFee(int fee) { return cityCard.RequestFee(fee); }
        public ResultData CityCardStop() { return cityCard.Stop(); }

        public ResultData ReadCard() { return ELDETIACardHelper.Instance.ReadCard(); }
    }

    /// <summary>
    /// POST {"Command":1,"CommandData":{"Name":"..."}}
    /// </summary>
    public class EchoHandler : IHttpHandler
    {
        /// <summary>
        /// The server sends a POST body to the handler whose Command matches the body's Command.
        /// </summary>
        public int Command { get; set; } = 1;

        public object DoHandler(string json)
        {
            HttpRequest<TestSocketData> request = GeneralHttpServer.Deserialize<HttpRequest<TestSocketData>>(json);
            // A request with no CommandData gives "Hello " with nothing after it, because the
            // null-conditional yields null and concatenation treats null as empty.
            return new HttpResponse<TestSocketData> { Command = Command, CommandData = new TestSocketData { Name = "Hello " + request.CommandData?.Name } };
        }
    }
}
