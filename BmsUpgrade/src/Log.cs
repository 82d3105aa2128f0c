/*
 * Appends each message as a time-stamped line to a daily log file; WriteLog and SaveLog pass their
 * text on to WriteTxt, and the exception overload adds only the exception's Message, not its stack
 * trace.
 */
using System;
using System.IO;

namespace BmsUpgrade
{
    /// <summary>
    /// Appends time-stamped lines to log/yyyy-MM-dd.log under the program's folder.
    /// </summary>
    public static class Log
    {
        private static readonly object Lock = new object();

        public static void WriteTxt(string text)
        {
            // The lock keeps lines written from different threads from interleaving or colliding
            // on the same file.
            lock (Lock)
            {
                var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd") + ".log"),
                    $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] {text}{Environment.NewLine}");
            }
        }

        public static void WriteLog(string text)
        {
            WriteTxt(text);
        }

        public static void WriteLog(string text, Exception ex)
        {
            WriteTxt(text + " " + ex.Message);
        }

        public static void SaveLog(string text)
        {
            WriteTxt(text);
        }
    }
}
