/*
 * Runs a Subversion update over the given paths in the background and streams per-item
 * notifications to the output window and progress to the operation site. It ends with a status bar
 * summary, and output is grouped per working copy root with blank lines between update targets.
 * Success returns true. Cancellation or failure writes a note and returns false; a failure also
 * focuses the output window and shows an error box.
 */
using System.Threading;
using PriveLix.Subversion;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using System.Threading.Tasks;
using NotifyAction = ManagedSVN.NotifyAction;

namespace PriveLix.Core
{
    public class UpdateTask : AbstractAutomaticConflictResolutionTask
    {
        private readonly string[] paths;
        private readonly IOptionsAccessor optionsAccessor;

        public UpdateTask(string[] paths, WcRootSet wcRoots, IOptionsAccessor optionsAccessor, SvnClient client) : base(wcRoots, client)
        {
            this.paths = paths;
            this.optionsAccessor = optionsAccessor;
        }

        protected override async Task<bool> DoExecute(IOperationExecutorSite site, CancellationToken cancellationToken)
        {
            site.SetProgress("Preparing...");

            var messageBuilder = new NotifyMessageBuilder();
            bool firstUpdateMessage = true;

            // The output window is cleared and created on every run, but is brought forward,
            // without taking focus, only when the always-show option is set.
            ActivateWindow useOutputWindow = optionsAccessor.GetAlwaysShowCommandLogFlag()
                        ? ActivateWindow.ActivateTryNoFocus
                        : ActivateWindow.DontActivate;

            site.OutputWindow.Clear();
            site.OutputWindow.Activate(forceCreateOutputWindow: true, activate: useOutputWindow);

            site.OutputWindow.Write(messageBuilder.GetUpdateStart());

            try
            {
                using (client.WithAuthCallbacks(site.SvnAuthCallbacks))
                using (client.WithItemOperationCallback(notify =>
                {
                    // Notifications for paths outside every known working copy root are dropped,
                    // progress text included.
                    string rootPath = wcRoots.FindRootPath(notify.Path);
                    if (rootPath != null)
                    {
                        string relativePath = NotifyMessageBuilder.GetRelativePath(rootPath, notify.Path);
                        site.SetProgress("Path: " + relativePath);

                        string message = messageBuilder.GetMessage(rootPath, notify);
                        // A null message means the builder has nothing to print for this
                        // notification.
                        if (message != null)
                        {
                            // Each target's update begins with an UpdateStarted notification; a
                            // blank line precedes every such message except the first, separating
                            // per-target blocks without a leading empty line.
                            if (notify.Action == NotifyAction.UpdateStarted)
                            {
                                if (firstUpdateMessage)
                                {
                                    firstUpdateMessage = false;
                                }
                                else
                                {
                                    site.OutputWindow.WriteLine();
                                }
                            }

                            site.OutputWindow.WriteLine(message);
                        }
                    }
                }))
                using(client.WithProgressCallback(progressDelta =>
                {
                    site.ReportProgress(progressDelta);
                }))
                {
                    // The blocking update runs on a thread-pool thread with the callbacks above in
                    // effect; the using blocks scope them to this call.
                    var revisions = await Task.Run(()=>
                        client.Update(paths, -1, SvnDepth.Unknown,
                            depthIsSticky: false,
                            makeParents: false,
                            ignoreExternals: true,
                            allowUnverObstructions: true,
                            addsAsModification: true,
                            cancellationToken: cancellationToken)
                    );

                    string message;
                    // One target reports its revision, e.g. 'Updated to revision 42'; any other
                    // count, zero included, reports the number, e.g. 'Updated 3 targets'.
                    if (revisions.Length == 1)
                    {
                        message = string.Format("Updated to revision {0}", revisions[0]);
                    }
                    else
                    {
                        message = string.Format("Updated {0} targets", revisions.Length);
                    }

                    site.SetStatusText(message);
                }

                return true;
            }
            catch (System.Exception e)
            {
                // Cancellation is reported without activating the window or showing a message box.
                if (e.IsCanceledError())
                {
                    site.OutputWindow.Write("Update has been canceled.");
                }
                else
                {
                    string errorMessage = ExceptionMessageRetriever.GetMessage(e);
                    site.OutputWindow.Write("Update failed: {0}", errorMessage);
                    site.OutputWindow.Activate(forceCreateOutputWindow: true, activate: ActivateWindow.ActivateAndFocus);
                    await site.ShowErrorMessageBoxAsync(errorMessage);
                }
                return false;
            }
        }
    }
}
