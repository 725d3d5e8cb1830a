// Stand-in for the AForge.Video camera library, which no registry here serves: only the frame
// event that CameraHelper handles.
using System;
using System.Drawing;

namespace AForge.Video
{
    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);

    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame)
        {
            Frame = frame;
        }

        /// <summary>
        /// Valid only while the handler runs; it is disposed afterwards.
        /// </summary>
        public Bitmap Frame { get; }
    }
}
