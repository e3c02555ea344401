/*
 * Helpers that walk an exception's InnerException chain: GetMessage joins the messages into one
 * text, and the Is checks look for particular ManagedSVN error codes.
 */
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
                // A ForbiddenException with an inner exception contributes no text of its own; its
                // inner exception's message is used in its place.
                if (e is Core.ForbiddenException && e.InnerException != null)
                    e = e.InnerException;

                errorMessage.Append(e.Message);

                // Stops after a worker-exit exception caused by end of stream, omitting the
                // EndOfStreamException's message; since the break comes before the separator, no
                // trailing line break is left.
                if (e is WorkerProcessUnexpectedExitException)
                {
                    EndOfStreamException endOfStreamException = e.InnerException as EndOfStreamException;
                    if (endOfStreamException != null)
                        break;
                }

                // Messages are joined by CRLF: an outer A wrapping B gives A, CRLF, B; a null
                // exception gives an empty string.
                if (e.InnerException != null)
                    errorMessage.Append("\r\n");

                e = e.InnerException;
            }

            return errorMessage.ToString();
        }

        public static bool IsPathNotFoundError(Exception exception)
        {
            // Tests every level of the chain and returns true at the first SvnException carrying
            // one of four repository-access codes.
            while (exception != null)
            {
                SvnException svnException = exception as SvnException;
                if (svnException != null)
                {
                    switch (svnException.ErrorCode)
                    {
                        case ErrorCode.RA_ILLEGAL_URL:
                        case ErrorCode.RA_UUID_MISMATCH:
                        case ErrorCode.RA_LOCAL_REPOS_OPEN_FAILED:
                        case ErrorCode.RA_SVN_REPOS_NOT_FOUND:
                            return true;
                    }
                }

                exception = exception.InnerException;
            }

            return false;
        }

        public static bool IsCanceledError(Exception exception)
        {

            // Same chain walk, matching only the CANCELLED code.
            while (exception != null)
            {
                SvnException svnException = exception as SvnException;
                if (svnException != null)
                {
                    switch (svnException.ErrorCode)
                    {
                        case ErrorCode.CANCELLED:
                            return true;
                    }
                }

                exception = exception.InnerException;
            }

            return false;
        }

        public static bool IsForbiddenError(Exception exception)
        {
            // Unlike the other checks, only the exception itself is tested, not its inner
            // exceptions.
            SvnException svnException = exception as SvnException;
            return svnException != null && (
                svnException.ErrorCode == ErrorCode.RA_DAV_FORBIDDEN ||
                svnException.ErrorCode == ErrorCode.RA_NOT_AUTHORIZED);
        }
    }
}
