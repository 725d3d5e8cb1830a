/*
 * Points descriptor 2 at a temporary file using libc dup and dup2, runs the action, and restores
 * the saved descriptor even on exceptions. It then returns the captured text.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Tests
{
    /// <summary>
    /// What the native stand-ins write to standard error while an action runs.
    /// </summary>
    static class StandardError
    {
        [DllImport("libc")]
        static extern int dup(int fd);

        [DllImport("libc")]
        static extern int dup2(int fd, int fd2);

        public static string Capture(Action action)
        {
            string path = Path.GetTempFileName();
            int saved = dup(2);
            using (var file = File.OpenWrite(path))
            {
                dup2((int)file.SafeFileHandle.DangerousGetHandle(), 2);
                try { action(); }
                finally { dup2(saved, 2); }
            }
            // The file is read after the using block has closed the handle.
            string written = File.ReadAllText(path);
            File.Delete(path);
            return written;
        }
    }
}
