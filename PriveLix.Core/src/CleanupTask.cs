/*
 * Runs Subversion cleanup over a list of working-copy paths in order, reporting to an operation
 * site's output window and progress text. The output window is cleared and shown first, taking
 * focus only when the always-show-command-log option is set. A client session routes item
 * notifications under known working-copy roots to output messages. ExecuteAsync returns true when
 * every path was cleaned; on cancellation or any error it reports and returns false instead of
 * throwing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PriveLix.Subversion;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using NotifyAction = ManagedSVN.NotifyAction;

namespace PriveLix.Core
{
    public class CleanupTask
    {
        [Assertable]
        private readonly string[] wcPaths;
        [Assertable]
        private readonly WcRootSet wcRoots;
        [Assertable]
        private readonly IOptionsAccessor optionsAccessor;
        [Assertable]
        private readonly SvnClient client;

        public CleanupTask(string[] wcPaths, WcRootSet wcRoots, IOptionsAccessor optionsAccessor, SvnClient client)
        {
            this.wcPaths = wcPaths;
            this.wcRoots = wcRoots;
            this.optionsAccessor = optionsAccessor;
            this.client = client;
        }

        public async Task<bool> ExecuteAsync(IOperationExecutorSite site, CancellationToken cancellationToken)
        {
            NotifyMessageBuilder messageBuilder = new NotifyMessageBuilder();

            site.SetProgress("Preparing...");

            ActivateWindow activateWindow = this.optionsAccessor.GetAlwaysShowCommandLogFlag() ? ActivateWindow.Focus : ActivateWindow.None;
            site.OutputWindow.Clear();
            site.OutputWindow.Activate(true, activateWindow);
            site.OutputWindow.Write(messageBuilder.GetCleanupStart());

            try
            {
                // The session's notify callback covers every Cleanup call in the loop;
                // notifications for paths outside known roots produce no output.
                using (new SvnClientSession(this.client, null, null, (notify) =>
                {
                    var wcRootPath = this.wcRoots.FindRootPath(notify.Path);
                    if (wcRootPath != null)
                    {
                        // Only external-processing notifications change the progress text; all
                        // others under a root only add output lines.
                        if (notify.Action == NotifyAction.CleanupExternal)
                        {
                            var progress = $"Processing '{notify.Path}'...";
                            site.SetProgress(progress);
                        }

                        string message = messageBuilder.GetMessage(wcRootPath, notify);
                        if (message != null)
                            site.OutputWindow.WriteLine(message);
                    }
                }, null))
                {
                    foreach (string wcPath in this.wcPaths)
                    {
                        site.OutputWindow.WriteLine("Processing '{0}'...", wcPath);
                        site.SetProgress($"Processing '{wcPath}'...");

                        // Each cleanup runs on a thread-pool thread and is awaited before the
                        // next, so paths are handled strictly in order and a failure skips the
                        // remaining ones.
                        await Task.Run(() => this.client.Cleanup(wcPath, true, true, true, true, true, cancellationToken));
                    }

                    site.OutputWindow.Write("Cleanup completed successfully.");
                    site.SetStatusText("Cleaned up the working copy");
                }

                return true;
            }
            catch (Exception exception)
            {
                // Cancellation only writes a note; other errors also float the window and show an
                // error box. Both paths fall through to return false.
                if (exception.IsCanceledError())
                {
                    site.OutputWindow.Write("Cleanup has been canceled.");
                }
                else
                {
                    var formattedErrorMessage = ExceptionMessageRetriever.GetMessage(exception);
                    site.OutputWindow.Write("Cleanup failed: {0}", formattedErrorMessage);
                    site.OutputWindow.Activate(true, ActivateWindow.Float);

                    await site.ShowErrorMessageBoxAsync(formattedErrorMessage);
                }
            }

            return false;
        }
    }
}
