/*
 * Two exception types keep the failing number in a public field and also format it into the
 * message.
 */
using System;

namespace ManagedSVN
{
    public class WorkerProcessUnexpectedExitException : Exception
    {
        public int ExitCode;
        public string LogFilePath;

        /// <summary>
        /// The exit code is formatted in hexadecimal, so exit code 255 reads 0xFF.
        /// </summary>
        public WorkerProcessUnexpectedExitException(int exitCode, string logFilePath, Exception innerException)
            : base(string.Format("PriveLix worker process has abnormally terminated with the exit code 0x{0:X}. For further details please check the logs in '%TEMP%\\PriveLix'.", exitCode), innerException)
        {
            ExitCode = exitCode;
            LogFilePath = logFilePath;
        }
    }

    public class UnknownIpcCodeException : Exception
    {
        public int Code;

        /// <summary>
        /// Here the code appears in decimal.
        /// </summary>
        public UnknownIpcCodeException(int code)
            : base(string.Format("Unknown IPC response code {0}", code))
        {
            Code = code;
        }
    }
}
