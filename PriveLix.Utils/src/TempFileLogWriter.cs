/*
 * Appends timestamped messages to one log file per process, in a subfolder of the temp directory.
 * The path is set on the first Write, inside the lock, and that first message also gets a version
 * header. Every Write then reopens the file in append mode, and the lock keeps concurrent writes
 * from interleaving.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace PriveLix.Utils
{
    public static class TempFileLogWriter
    {
        #region Private members

        private static readonly Object writeLock;
        private static readonly TimeProvider timeProvider;

        private static String logFileDir;
        private static String logFilePath;

        static TempFileLogWriter()
        {
            writeLock = new Object();
            timeProvider = TimeProvider.System;
        }

        private static String GetLogDirectory()
        {
            return Path.Combine(Path.GetTempPath(), "PriveLix");
        }

        /// <summary>
        /// The name uses the process start time in UTC, down to the minute, plus the process id, so
        /// every call within one process yields the same name. A failing GetProcessTimes throws
        /// Win32Exception.
        /// </summary>
        private static String GetLogFileName()
        {
            if (!Win32.GetProcessTimes(Win32.GetCurrentProcess(), out var startFileTime, out _, out _, out _))
                throw new Win32Exception(Marshal.GetLastWin32Error());

            var dt = DateTime.FromFileTimeUtc(startFileTime);
            return String.Format("PriveLix-{0:0000}-{1:00}-{2:00}-{3:00}-{4:00}-{5}.log",
                dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, Win32.GetCurrentProcessId());
        }

        private static String FormatMessage(DateTimeOffset dateTimeOffset, String message, params Object[] args)
        {
            // message is itself a format string, so literal braces must be doubled even when there
            // are no args. No line break is appended.
            return String.Format("{0:yyyy-MM-dd HH:mm:ss.fffzzz}: {1}", dateTimeOffset, String.Format(message, args));
        }

        #endregion

        /// <summary>
        /// Null until the first Write.
        /// </summary>
        public static String LogFilePath
        {
            get { return logFilePath; }
        }

        public static void Write(String message, params Object[] args)
        {
            // The timestamp is taken before the lock, so under contention lines may land out of
            // timestamp order.
            var formattedMessage = FormatMessage(timeProvider.GetLocalNow(), message, args);

            lock (writeLock)
            {
                if (logFilePath == null)
                {
                    logFileDir = GetLogDirectory();
                    logFilePath = Path.Combine(logFileDir, GetLogFileName());

                    formattedMessage = "PriveLix version: 8.6.0\r\n--------------------------------------------------------------------------------\r\n\r\n" + formattedMessage;
                }

                Win32.CreateDirectory(logFileDir, true);

                using (TextWriter writer = new StreamWriter(logFilePath, true))
                {
                    writer.Write(formattedMessage);
                    writer.Flush();
                    writer.Close();
                }
            }
        }
    }
}
