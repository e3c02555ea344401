/*
 * Classifies exceptions as cancellations and picks the text used to log them.
 */
using System;

namespace PriveLix.Utils
{
    public static class ExceptionExtensions
    {
        public static bool IsCanceledError(this Exception exception)
        {
            // Walks the InnerException chain, so a wrapped OperationCanceledException or subclass
            // counts; for an AggregateException, only its first inner exception is followed.
            while (exception != null)
            {
                if (exception is OperationCanceledException)
                    return true;

                exception = exception.InnerException;
            }
            return false;
        }

        public static string GetLogMessage(this Exception exception)
        {
            var formattableException = exception as IFormattableException;
            return formattableException != null ? formattableException.GetLogMessage() : exception.Message;
        }
    }
}
