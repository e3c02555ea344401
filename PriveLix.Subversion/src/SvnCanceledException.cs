/*
 * Cancellation exception that always reports ErrorCode.CANCELLED and keeps the inner exception and
 * a log file path. Its log message is the message followed by the code in parentheses.
 */
using System;
using PriveLix.Utils;

namespace PriveLix.Subversion
{
    public class SvnCanceledException : OperationCanceledException, IFormattableException
    {
        public ErrorCode ErrorCode { get; }
        public string LogFilePath { get; }

        public SvnCanceledException(string message, Exception child, string logFilePath) : base(message, child)
        {
            this.ErrorCode = ErrorCode.CANCELLED;

            LogFilePath = logFilePath;
        }

        public string GetLogMessage()
        {
            return $"{Message} ({ErrorCode})";
        }
    }
}
