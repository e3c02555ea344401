using System;

namespace PriveLix.Utils
{
    /// <summary>
    /// The program's log, written to a file in the temporary folder (TempFileLogWriter).
    /// </summary>
    public static class Log
    {
        public static string LogFileName
        {
            get { return TempFileLogWriter.LogFilePath; }
        }

        public static void Info(string format, params object[] args)
        {
            TempFileLogWriter.Write("INFO: " + format + "\r\n", args);
        }

        public static void Error(string format, params object[] args)
        {
            TempFileLogWriter.Write("ERROR: " + format + "\r\n", args);
        }

        public static void ReportException(Exception exception)
        {
            TempFileLogWriter.Write("ERROR: {0}\r\n{1}\r\n", exception.GetLogMessage(), exception);
        }
    }

    /// <summary>
    /// An exception thrown by a finally block while another exception was on its way.
    /// </summary>
    public class FinallyBlockSubsequentException : Exception
    {
        public FinallyBlockSubsequentException(Exception innerException)
            : base("An exception was thrown in a finally block: " + innerException.Message, innerException)
        {
        }
    }
}
