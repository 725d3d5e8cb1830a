/*
 * Handles one accepted TCP connection from start to close. Process reads the request line and
 * headers, passes GET requests to the server's DoGet, and passes POST requests to DoPost after
 * buffering the body; OPTIONS and other methods are answered here. Responses go to a buffered
 * writer through WriteSuccess or WriteFailure followed by body lines, and nothing reaches the
 * client until Process flushes. Any exception during handling becomes a 500 whose body is the
 * exception message, and the socket is then closed.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Linq;

namespace CYNEVIA.Net.Socket
{
    public class HttpProcessor
    {
        /// <summary>
        /// Largest accepted Content-Length, 10 MiB (10485760 bytes); a larger value throws before
        /// any body byte is read.
        /// </summary>
        private static readonly int MAX_POST_SIZE = 10 * 1024 * 1024;
        public TcpClient socket;
        public HttpServer httpServer;

        private Stream inputStream;
        public StreamWriter outputStream;

        public String http_method;
        public String http_url;
        public String http_protocol_versionstring;
        /// <summary>
        /// Header lookup ignores case, so "content-length" also finds Content-Length, and a
        /// repeated header keeps its last value.
        /// </summary>
        public Hashtable httpHeaders = new Hashtable(StringComparer.OrdinalIgnoreCase);

        private const int BUF_SIZE = 4 * 1024;

        public HttpProcessor(TcpClient client, HttpServer httpServer)
        {
            this.socket = client;
            this.httpServer = httpServer;
        }

        /// <summary>
        /// Reads a byte at a time, dropping every '\r' and stopping at '\n' or end of stream. It
        /// therefore never returns null and returns "" at end of stream. Each byte becomes one
        /// char, so multi-byte UTF-8 text is not decoded.
        /// </summary>
        private string StreamReadLine(Stream inputStream)
        {
            var data = "";
            while (true)
            {
                var nextChar = inputStream.ReadByte();
                if (nextChar == '\n' || nextChar == -1) { break; }
                if (nextChar == '\r') { continue; }
                data += Convert.ToChar(nextChar);
            }
            return data;
        }

        // 在这个线程中，直接从TcpClient客户端读数据。线程由TcpListener.AccpecTcpClient()激发
        public void Process()
        {
            // Both buffers wrap the same network stream, one per direction; output stays buffered
            // until the Flush below.
            inputStream = new BufferedStream(socket.GetStream());
            outputStream = new StreamWriter(new BufferedStream(socket.GetStream()));
            try
            {
                ParseRequest();
                ReadHeaders();
                // The comparison is ordinal, but ParseRequest has already upper-cased the method,
                // so "get" is handled as GET.
                if (http_method.Equals("GET"))
                {
                    HandleGETRequest();
                }
                else if (http_method.Equals("POST"))
                {
                    HandlePOSTRequest();
                }
                else if (http_method.Equals("OPTIONS"))
                {
                    // OPTIONS gets the 200 header block and an empty body.
                    WriteSuccess();
                }
                else
                {
                    WriteFailure(HttpStatusCode.InternalServerError);
                    outputStream.WriteLine("This request method is not implemented.");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: " + e.ToString());
                WriteFailure(HttpStatusCode.InternalServerError);
                outputStream.WriteLine(e.Message);
            }

            try
            {
                outputStream.Flush();
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception at outputStream.Flush(): " + e.ToString());
            }
            inputStream = null; outputStream = null;
            socket.Close();
        }

        public void ParseRequest()
        {
            String request = StreamReadLine(inputStream);
            string[] tokens = request.Split(' ');
            // The request line must split on spaces into exactly three parts, e.g. "GET /Foo?a=1
            // HTTP/1.1"; a URL containing a space, or a missing version, throws.
            if (tokens.Length != 3)
            {
                throw new Exception("invalid http request line");
            }
            http_method = tokens[0].ToUpper();
            http_url = tokens[1];
            http_protocol_versionstring = tokens[2];

            Console.WriteLine("starting: " + request);
        }

        public void ReadHeaders()
        {
            Console.WriteLine("readHeaders()");
            String line;
            // The loop ends at the blank line after the headers, or at end of stream because
            // StreamReadLine then returns ""; the null test never stops it.
            while ((line = StreamReadLine(inputStream)) != null)
            {
                if (line.Equals(""))
                {
                    Console.WriteLine("got headers");
                    return;
                }

                int separator = line.IndexOf(':');
                if (separator == -1)
                {
                    throw new Exception("invalid http header line: " + line);
                }
                String name = line.Substring(0, separator);
                int pos = separator + 1;
                // Only spaces after the colon are stripped, so "Host:  abc" stores "abc", while
                // any spaces before the colon stay in the name.
                while ((pos < line.Length) && (line[pos] == ' '))
                {
                    pos++; // strip any spaces
                }

                string value = line.Substring(pos, line.Length - pos);
                Console.WriteLine("header: {0}:{1}", name, value);
                httpHeaders[name] = value;
            }
        }

        public void HandleGETRequest()
        {
            httpServer.DoGet(this);
        }

        public void HandlePOSTRequest()
        {
            // this post data processing just reads everything into a memory stream.
            // this is fine for smallish things, but for large stuff we should really
            // hand an input stream to the request processor. However, the input stream 
            // we hand him needs to let him see the "end of the stream" at this content 
            // length, because otherwise he won't know when he's seen it all! 

            Console.WriteLine("get post data start");
            MemoryStream ms = new MemoryStream();
            // Without a Content-Length header the body stays empty and DoPost gets an empty
            // reader.
            if (httpHeaders.ContainsKey("Content-Length"))
            {
                // A non-numeric value throws FormatException, which Process answers with 500. A
                // zero or negative length skips the loop and gives an empty body.
                int contentLen = Convert.ToInt32(httpHeaders["Content-Length"]);
                if (contentLen > MAX_POST_SIZE)
                {
                    throw new Exception(
                        String.Format("POST Content-Length({0}) too big for this simple server",
                          contentLen));
                }
                byte[] buf = new byte[BUF_SIZE];
                int to_read = contentLen;
                while (to_read > 0)
                {
                    Console.WriteLine("starting Read, to_read={0}", to_read);

                    // Reads at most 4 KiB per call, so a 10000-byte body can arrive as 4096, 4096
                    // and 1808, though Read may return fewer bytes per call.
                    int numread = this.inputStream.Read(buf, 0, Math.Min(BUF_SIZE, to_read));
                    Console.WriteLine("read finished, numread={0}", numread);
                    // A zero-byte read means the client closed the connection before sending the
                    // full Content-Length, which throws.
                    if (numread == 0)
                    {
                        if (to_read == 0)
                        {
                            break;
                        }
                        else
                        {
                            throw new Exception("client disconnected during post");
                        }
                    }
                    to_read -= numread;
                    ms.Write(buf, 0, numread);
                }
                // Rewinds so DoPost's reader starts at the first body byte.
                ms.Seek(0, SeekOrigin.Begin);
            }
            Console.WriteLine("get post data end");
            httpServer.DoPost(this, new StreamReader(ms));
        }

        /// <summary>
        /// Writes a complete header block ending in the blank line, so callers write body lines
        /// after it and cannot add headers.
        /// </summary>
        public void WriteSuccess()
        {
            outputStream.WriteLine("HTTP/1.0 200 OK");
            outputStream.WriteLine("Content-Type: application/json");
            outputStream.WriteLine("Access-Control-Allow-Origin:*");
            outputStream.WriteLine("Connection: close");
            outputStream.WriteLine("");
        }

        public void WriteFailure(HttpStatusCode statusCode)
        {
            // The numeric status comes from the enum value, e.g. HttpStatusCode.NotFound gives
            // 404.
            outputStream.WriteLine(string.Format("HTTP/1.0 {0} InternalServerError", (int)statusCode));
            outputStream.WriteLine("Content-Type: application/json");
            outputStream.WriteLine("Access-Control-Allow-Origin:*");
            outputStream.WriteLine("Connection: close");
            outputStream.WriteLine("");
        }
    }
}
