/*
 * Base for a small threaded HTTP server. Construction registers handlers and controllers found in
 * the loaded assemblies. Listen accepts connections on all interfaces and starts one HttpProcessor
 * thread per client, and subclasses supply DoGet and DoPost. Stop, called from another thread,
 * ends the accept loop.
 */
using System;
using System.Linq;
using System.IO;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Reflection;

namespace CYNEVIA.Net.Socket
{
    public abstract class HttpServer
    {
        protected int port;
        TcpListener listener;
        /// <summary>
        /// Marked volatile so the accept loop running on another thread sees the write made by
        /// Stop.
        /// </summary>
        private volatile bool is_active = true;

        public HttpServer(int port)
        {
            this.port = port;

            LoadHandler();
        }

        /// <summary>
        /// Scans only assemblies already loaded when the server is built. Each concrete type with a
        /// public parameterless constructor that implements IHttpHandler or IController is
        /// instantiated, and a type implementing both gets two separate instances.
        /// </summary>
        private void LoadHandler()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            for (int i = 0; i < assemblies.Length; i++)
            {
                foreach (Type item in assemblies[i].GetTypes())
                {
                    if (item.IsAbstract || item.GetConstructor(Type.EmptyTypes) == null)
                    {
                        continue;
                    }
                    if (item.GetInterfaces().Contains(typeof(IHttpHandler)))
                    {
                        HttpHandlerMapping.AddHandler((IHttpHandler)Activator.CreateInstance(item));
                    }

                    if (item.GetInterfaces().Contains(typeof(IController)))
                    {
                        HttpHandlerMapping.AddController((IController)Activator.CreateInstance(item));
                    }
                }
            }
        }

        public void Listen()
        {
            // Resets the flag, so a Stop called before Listen does not prevent listening.
            is_active = true;
            listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            while (is_active)
            {
                // 线程在处理完TcpClient时有部分逻辑要进行本地操作(DoGet)/远程操作(处理请求)，调用Read()读数据会一直阻塞直到有可以读取的数据为止，所以需要各自写回调方法
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    // Stop closes the listener, which makes the blocked accept throw. That
                    // exception ends the loop only when Stop has cleared the flag; otherwise it is
                    // rethrown.
                    if (!is_active) { break; }
                    throw;
                }
                new Thread(new ThreadStart(new HttpProcessor(client, this).Process)).Start();

                // 睡眠当前线程，使CPU处理其它的事
                Thread.Sleep(1);
            }
        }

        public void ListenAsync()
        {
            new Thread(() =>
            {
                Listen();

            }).Start();
        }

        public void Stop()
        {
            is_active = false;
            if (listener != null)
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// GET的情况下，URL中携带的查询字符串
        /// </summary>
        public abstract void DoGet(HttpProcessor p);

        /// <summary>
        /// POST的情况下，inputData是Body中携带的数据
        /// </summary>
        public abstract void DoPost(HttpProcessor p, StreamReader inputData);

    }
}
