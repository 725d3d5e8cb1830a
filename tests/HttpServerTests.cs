/*
 * Tests GeneralHttpServer end to end over loopback. A GET path names an action of an IController
 * class and the query values are converted to its parameters; a POST body goes to the IHttpHandler
 * for its Command; OPTIONS is answered; the server can stop and listen again. One ServerFixture
 * server on a free port is shared by every test here, and Send retries while that server is not
 * yet accepting connections.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using CYNEVIA.Net.Socket;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The server finds this class because it implements IController. Add is reached as /Add, Hello
    /// only under its HttpGet name, and Fail shows how an exception comes back.
    /// </summary>
    public class SampleController : IController
    {
        public object Add(int a, int b)
        {
            return new { Sum = a + b };
        }

        /// <summary>
        /// ActionName replaces the method name in the path, so /greet calls Hello.
        /// </summary>
        [HttpGet(ActionName = "greet")]
        public object Hello(string name)
        {
            return new { Text = "hello " + name };
        }

        public object Fail()
        {
            // The exception message becomes the body of a 500 response.
            throw new InvalidOperationException("broken");
        }
    }

    public class EchoHandler : IHttpHandler
    {
        /// <summary>
        /// POST bodies with Command 7 reach this handler. A body with a Command that no handler has
        /// gets 501.
        /// </summary>
        public int Command { get; set; } = 7;

        public object DoHandler(string json)
        {
            var request = GeneralHttpServer.Deserialize<HttpRequest<TestSocketData>>(json);
            return new HttpResponse<TestSocketData> { Command = Command, CommandData = new TestSocketData { Name = "echo " + request.CommandData.Name } };
        }
    }

    // The server passes over these two, since it can create neither.
    public abstract class AbstractController : IController
    {
    }

    public class HandlerWithoutDefaultConstructor : EchoHandler
    {
        public HandlerWithoutDefaultConstructor(int command)
        {
            Command = command;
        }
    }

    public sealed class ServerFixture : IDisposable
    {
        public readonly int Port;
        public readonly GeneralHttpServer Server;

        public ServerFixture()
        {
            // Binding to port 0 lets the system pick a free port. The probe is stopped so that the
            // server can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new GeneralHttpServer(Port);
            // ListenAsync returns at once, and the server may not accept connections yet; Send's
            // retry loop covers that gap.
            Server.ListenAsync();
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    /// <summary>
    /// With IClassFixture, xUnit builds one ServerFixture for the class and disposes it after the
    /// last test, so all tests share one server and one port.
    /// </summary>
    public class HttpServerTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture fixture;

        public HttpServerTests(ServerFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Returns the status and the trimmed body for any HTTP status. A WebException with a
        /// response carries statuses such as 404 and 500. One without a response means nothing
        /// answered, and it is retried every 100 ms on attempts 0 to 49; the 51st failure is
        /// thrown.
        /// </summary>
        KeyValuePair<HttpStatusCode, string> Send(string method, string path, string body = null)
        {
            for (int attempt = 0; ; attempt++)
            {
                var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + fixture.Port + path);
                request.Method = method;
                try
                {
                    // The body is written before GetResponse, which is the call that sends the
                    // request and waits for the reply.
                    if (body != null)
                        using (var writer = new System.IO.StreamWriter(request.GetRequestStream())) writer.Write(body);
                    using (var response = (HttpWebResponse)request.GetResponse())
                        return Read(response);
                }
                catch (WebException e) when (e.Response != null)
                {
                    return Read((HttpWebResponse)e.Response);
                }
                catch (WebException) when (attempt < 50)
                {
                    System.Threading.Thread.Sleep(100); // not listening yet
                }
            }
        }

        static KeyValuePair<HttpStatusCode, string> Read(HttpWebResponse response)
        {
            // Trimming the body means trailing line breaks from the server do not affect the
            // comparisons.
            using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                return new KeyValuePair<HttpStatusCode, string>(response.StatusCode, reader.ReadToEnd().Trim());
        }

        [Fact]
        public void GetCallsTheControllerActionWithConvertedArguments()
        {
            // The strings "2" and "3" are converted to int, and the anonymous result object comes
            // back as JSON.
            Assert.Equal(new KeyValuePair<HttpStatusCode, string>(HttpStatusCode.OK, "{\"Sum\":5}"), Send("GET", "/Add?a=2&b=3"));
            // %20 is decoded in query values, so name arrives as "Li Lei".
            Assert.Equal("{\"Text\":\"hello Li Lei\"}", Send("GET", "/greet?name=Li%20Lei").Value);
            Assert.Equal(new KeyValuePair<HttpStatusCode, string>(HttpStatusCode.InternalServerError, "broken"), Send("GET", "/Fail"));
            // A path that names no action gives 404.
            Assert.Equal(HttpStatusCode.NotFound, Send("GET", "/Missing").Key);
            // a parameter given twice takes its last value, and one without '=' is empty
            Assert.Equal("{\"Sum\":7}", Send("GET", "/Add?a=2&b=3&a=4").Value);
            Assert.Equal("{\"Text\":\"hello \"}", Send("GET", "/greet?name").Value);
        }

        [Fact]
        public void PostCallsTheHandlerOfItsCommand()
        {
            Assert.Equal(new KeyValuePair<HttpStatusCode, string>(HttpStatusCode.OK, "{\"Command\":7,\"CommandData\":{\"Name\":\"echo x\"}}"),
                Send("POST", "/", "{\"Command\":7,\"CommandData\":{\"Name\":\"x\"}}"));
            // A valid body whose Command no handler has gives 501.
            Assert.Equal(HttpStatusCode.NotImplemented, Send("POST", "/", "{\"Command\":8}").Key);
            var bad = Send("POST", "/", "not json");
            Assert.Equal(HttpStatusCode.InternalServerError, bad.Key);
            // A body that is not JSON gives 500, with the Json.NET parser's error message as the
            // body.
            Assert.StartsWith("Unexpected character", bad.Value);
            // header names are not case-sensitive
            using (var client = new TcpClient("127.0.0.1", fixture.Port))
            {
                // A raw HTTP/1.0 request with a lower-case header. 40 is the byte length of the
                // JSON body that follows the blank line.
                var request = System.Text.Encoding.ASCII.GetBytes("POST / HTTP/1.0\r\ncontent-length: 40\r\n\r\n{\"Command\":7,\"CommandData\":{\"Name\":\"x\"}}");
                client.GetStream().Write(request, 0, request.Length);
                // ReadToEnd returns only once the server closes the connection, so this also
                // checks that the server closes it after replying. The response headers come
                // before the checked tail.
                Assert.EndsWith("\"echo x\"}}", new System.IO.StreamReader(client.GetStream()).ReadToEnd().Trim());
            }
        }

        [Fact]
        public void OptionsIsAnswered()
        {
            // Only the 200 status is checked, as a CORS preflight request would need.
            Assert.Equal(HttpStatusCode.OK, Send("OPTIONS", "/Add").Key);
        }

        [Fact]
        public void StopsListeningAndListensAgain()
        {
            fixture.Server.Stop();
            // Once stopped, the port refuses connections straight away.
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", fixture.Port));
            // a second server in the same process can be built and serves the same actions
            var second = new GeneralHttpServer(fixture.Port);
            second.ListenAsync();
            // A second server instance finds the same controller actions.
            Assert.Equal("{\"Sum\":2}", Send("GET", "/Add?a=1&b=1").Value);
            second.Stop();
            // The fixture server must end up listening again, because the other tests share it and
            // run in no fixed order.
            fixture.Server.ListenAsync();
            Assert.Equal("{\"Sum\":1}", Send("GET", "/Add?a=1&b=0").Value);
        }

        [Fact]
        public void ConvertsJsonAndFormData()
        {
            // Serialize writes null members instead of leaving them out.
            Assert.Equal("{\"Command\":1,\"CommandData\":null}", GeneralHttpServer.Serialize(new HttpRequest<object> { Command = 1 }));
            // Deserialize returns null for malformed JSON instead of throwing.
            Assert.Null(GeneralHttpServer.Deserialize<HttpRequest<object>>("{"));
            var form = GeneralHttpServer.GetFormData("a=1&b=x%20y&__VIEWSTATE=z");
            // GetFormData splits on '&' and '=', keeps percent escapes as they are, and drops
            // __VIEWSTATE.
            Assert.Equal(new Dictionary<string, string> { { "a", "1" }, { "b", "x%20y" } }, form);
        }
    }
}
