/*
 * Upgrades the on-disk format of each given working copy, one after another on a thread-pool
 * thread. Start and completion lines and per-item notifications go to the output window, and the
 * current item goes to the progress text. Unlike UpdateTask it returns no result. Success sets a
 * status bar summary and cancellation writes a note; any other failure is logged, written to the
 * output window, focused and shown in an error box.
 */
using System.Threading;
using PriveLix.Subversion;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using System.Threading.Tasks;

namespace PriveLix.Core
{
    public class UpgradeWcTask
    {
        private readonly string[] wcPaths;
        private readonly WcRootSet wcRoots;
        private readonly IOptionsAccessor optionsAccessor;
        private readonly SvnClient client;

        public UpgradeWcTask(string[] wcPaths, WcRootSet wcRoots, IOptionsAccessor optionsAccessor, SvnClient client)
        {
            this.wcPaths = wcPaths;
            this.wcRoots = wcRoots;
            this.optionsAccessor = optionsAccessor;
            this.client = client;
        }

        public async Task ExecuteAsync(IOperationExecutorSite site, CancellationToken cancellationToken)
        {
            NotifyMessageBuilder messageBuilder = new NotifyMessageBuilder();
            site.SetProgress("Preparing...");

            ActivateWindow useOutputWindow = optionsAccessor.GetAlwaysShowCommandLogFlag()
                        ? ActivateWindow.ActivateTryNoFocus
                        : ActivateWindow.DontActivate;

            site.OutputWindow.Clear();
            site.OutputWindow.Activate(forceCreateOutputWindow: true, activate: useOutputWindow);

            try
            {
                using (client.WithAuthCallbacks(site.SvnAuthCallbacks))
                using (client.WithItemOperationCallback(notify =>
                {
                    // Items outside the known roots produce neither output nor progress.
                    WcRootSet.WcRoot root = wcRoots.FindRoot(notify.Path);
                    if (root != null)
                    {
                        WcRootInfo rootInfo = root.Info;

                        string message = messageBuilder.GetMessage(rootInfo.RootPath, notify);
                        if (message != null)
                        {
                            site.OutputWindow.WriteLine(message);
                        }

                        // Progress text uses the root's own path, while the output message above
                        // uses the root path from its info.
                        string status = UpgradeWcMessages.PathUpgradedMessage(root.RootPath, notify.Path);
                        site.SetProgress(status);
                    }
                }))
                {
                    // Paths run in order; an exception leaves the loop, so later paths are not
                    // upgraded and the summary is not set.
                    foreach (string wcPath in wcPaths)
                    {
                        site.OutputWindow.WriteLine(UpgradeWcMessages.OutputWindowUpgradeStarted(wcPath));

                        // Each upgrade is awaited before the next starts, so at most one runs at a
                        // time.
                        await Task.Run(() => {
                            client.UpgradeWc(wcPath, cancellationToken);
                        });

                        site.OutputWindow.WriteLine(UpgradeWcMessages.OutputWindowUpgradeCompleted(wcPath));
                    }

                    site.SetStatusText(UpgradeWcMessages.StatusBarUpgradeCompleted(wcPaths));
                }
            }
            catch (System.Exception e)
            {
                if (e.IsCanceledError())
                {
                    site.OutputWindow.Write(UpgradeWcMessages.OutputWindowCanceled());
                }
                else
                {
                    Log.ReportException(e);
                    string message = ExceptionMessageRetriever.GetMessage(e);
                    site.OutputWindow.Write(UpgradeWcMessages.OutputWindowError(message));
                    site.OutputWindow.Activate(forceCreateOutputWindow: true, activate: ActivateWindow.ActivateAndFocus);
                    await site.ShowErrorMessageBoxAsync(message);
                }
            }
        }
    }
}
