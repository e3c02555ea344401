/*
 * Flattens an exception and its chain of inner exceptions into one text, with one message per
 * line, for showing to the user.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using PriveLix.Subversion;

namespace PriveLix.Core
{
    public static class ExceptionMessageRetriever
    {
        public static string GetMessage(Exception e)
        {
            var sb = new StringBuilder();

            while (e != null)
            {
                // A ForbiddenException that wraps another exception is skipped, and its inner
                // message is shown in its place.
                if (e is ForbiddenException && e.InnerException != null)
                {
                    e = e.InnerException;
                }

                sb.Append(e.Message);

                if (e is WorkerProcessUnexpectedExitException)
                {
                    // Stops after the worker-exit message, so an end-of-stream cause is not
                    // appended and no trailing line break is written.
                    if (e.InnerException != null && e.InnerException is EndOfStreamException)
                        break;
                }

                if (e.InnerException != null)
                    sb.Append("\r\n");

                e = e.InnerException;
            }
            return sb.ToString();
        }
    }
}
