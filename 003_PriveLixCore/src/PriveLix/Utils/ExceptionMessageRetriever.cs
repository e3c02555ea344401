using System;
using System.IO;
using System.Text;

using ManagedSVN;

namespace PriveLix.Utils
{
    public static class ExceptionMessageRetriever
    {
        public static string GetMessage(Exception e)
        {
            StringBuilder errorMessage = new StringBuilder();

            while (e != null)
            {
                if (e is Core.ForbiddenException && e.InnerException != null)
                    e = e.InnerException;

                errorMessage.Append(e.Message);

                if (e is WorkerProcessUnexpectedExitException)
                {
                    EndOfStreamException endOfStreamException = e.InnerException as EndOfStreamException;
                    if (endOfStreamException != null)
                        break;
                }

                if (e.InnerException != null)
                    errorMessage.Append("\r\n");

                e = e.InnerException;
            }

            return errorMessage.ToString();
        }

        public static bool IsPathNotFoundError(Exception exception)
        {
            while (exception != null)
            {
                SvnException svnException = exception as SvnException;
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

                exception = exception.InnerException;
            }

            return false;
        }

        public static bool IsCanceledError(Exception exception)
        {

            while (exception != null)
            {
                SvnException svnException = exception as SvnException;
                if (svnException != null)
                {
                    switch (svnException.ErrorCode)
                    {
                        case ErrorCode.Cancelled:
                            return true;
                    }
                }

                exception = exception.InnerException;
            }

            return false;
        }

        public static bool IsForbiddenError(Exception exception)
        {
            SvnException svnException = exception as SvnException;
            return svnException != null && (
                svnException.ErrorCode == ErrorCode.RaDavForbidden ||
                svnException.ErrorCode == ErrorCode.RaNotAuthorized);
        }
    }
}
