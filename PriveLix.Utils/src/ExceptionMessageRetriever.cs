/*
 * Static helpers that flatten an exception chain into one text and classify ManagedSVN errors by
 * their error code.
 */
namespace PriveLix.Utils
{
    using System;
    using System.Text;
    using ManagedSVN;

    public class ExceptionMessageRetriever
    {
        public static string GetMessage(Exception e)
        {
            StringBuilder builder = new StringBuilder();

            // Walks the InnerException chain from the outermost exception inward; a null argument
            // yields an empty string.
            for (; e != null; e = e.InnerException)
            {
                builder.Append(e.Message);
                // The separator goes only between messages, so the result never ends with a line
                // break.
                if (e.InnerException != null)
                {
                    builder.Append("\r\n");
                }
            }

            return builder.ToString();
        }

        public static bool IsPathNotFoundError(Exception e)
        {
            // Only the outer exception is checked, so an SvnException nested as an inner exception
            // returns false.
            SvnException svnException = e as SvnException;
            if (svnException != null)
            {
                switch (svnException.ErrorCode)
                {
                    case ErrorCode.RaIllegalUrl:
                    case ErrorCode.RaUuidMismatch:
                    case ErrorCode.RaLocalReposOpenFailed:
                    case ErrorCode.RaSvnReposNotFound:
                        return true;
                }
            }

            return false;
        }

        public static bool IsCanceledError(Exception exception)
        {
            SvnException svnException = exception as SvnException;
            return svnException != null && svnException.ErrorCode == ErrorCode.Canceled;
        }
    }
}
