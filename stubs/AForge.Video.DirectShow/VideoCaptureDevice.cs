// Stand-in for AForge.Video.DirectShow (DirectShow cameras are Windows-only and the library is not
// served here). Its cameras are image files: the environment variable CAMERA_IMAGES lists their
// paths, separated by ':' (';' on Windows). A started camera raises NewFrame with its image ten
// times a second on its own thread until Stop. No setting, no cameras.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using AForge.Video;

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public string Name { get; set; }
        public string MonikerString { get; set; }
    }

    public class FilterInfoCollection
    {
        private readonly List<FilterInfo> filters = new List<FilterInfo>();

        public FilterInfoCollection(Guid category)
        {
            string setting = Environment.GetEnvironmentVariable("CAMERA_IMAGES") ?? "";
            foreach (string path in setting.Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries))
            {
                filters.Add(new FilterInfo { Name = Path.GetFileName(path), MonikerString = path });
            }
        }

        public int Count
        {
            get { return filters.Count; }
        }

        public FilterInfo this[int index]
        {
            get { return filters[index]; }
        }
    }

    public class VideoCaptureDevice
    {
        private readonly string moniker;
        private Thread thread;
        private volatile bool stopping;

        public VideoCaptureDevice(string deviceMoniker)
        {
            moniker = deviceMoniker;
        }

        public event NewFrameEventHandler NewFrame;

        public bool IsRunning
        {
            get { return thread != null && thread.IsAlive; }
        }

        public void Start()
        {
            if (IsRunning)
            {
                return;
            }
            stopping = false;
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            stopping = true;
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
        }

        private void Run()
        {
            using (Bitmap image = new Bitmap(moniker))
            {
                while (!stopping)
                {
                    using (Bitmap frame = new Bitmap(image))
                    {
                        NewFrame?.Invoke(this, new NewFrameEventArgs(frame));
                    }
                    Thread.Sleep(100);
                }
            }
        }
    }
}
