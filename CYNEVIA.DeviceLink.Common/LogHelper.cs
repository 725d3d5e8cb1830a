/*
 * Every level method passes its text to Write, which appends one line with a timestamp and level
 * to that day's file.
 */
using System;
using System.IO;

namespace CYNEVIA.DeviceLink.Common
{
    /// <summary>
    /// Appends timestamped lines to Log\yyyy-MM-dd.log under the program's folder.
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// One lock shared by all callers, so lines written from different threads in this process
        /// do not collide on the same file.
        /// </summary>
        private static readonly object locker = new object();

        public static void Debug(string message)
        {
            Write("DEBUG", message);
        }

        public static void Info(string message)
        {
            Write("INFO", message);
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        public static void Error(Exception ex)
        {
            Write("ERROR", ex.ToString());
        }

        public static void Error(string message, Exception ex)
        {
            // The exception's ToString is appended straight after the message, with no separator
            // between them.
            Write("ERROR", message + ex);
        }

        private static void Write(string level, string message)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            lock (locker)
            {
                // CreateDirectory does nothing if the folder already exists. Calling it on every
                // write means logging keeps working if the folder is deleted.
                Directory.CreateDirectory(folder);
                // The file name comes from the date at the moment of writing, so after midnight
                // lines go to a new file.
                File.AppendAllText(Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".log"),
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}");
            }
        }
    }
}
