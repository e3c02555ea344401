/*
 * Backs the dialog that switches a working copy to another repository URL. It exposes the URL, a
 * browse action and the window width, and runs the switch inside a modal progress operation.
 * Switch opens that operation. RunSwitchAsync then clears the output window and runs the switch on
 * a background task, streaming item notifications and progress as it goes. After that it lets the
 * automatic conflict resolver handle any recorded conflicts. The SvnClient and the resolver are
 * created together in the constructor and disposed together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PriveLix.Core;
using PriveLix.Subversion;
using PriveLix.UI;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class SwitchViewModel : ObservableObject, ISwitchViewModel, IDisposable
    {
        private string url;

        public string WcRootPath { get; }

        public string URL
        {
            get { return url; }
            set { SetProperty(ref url, value); }
        }


        public bool WcChanged
        {
            get
            {
                var status = context.StatusProvider.GetStatus(WcRootPath);

                // Any integral status other than Green counts as a change to the working copy.
                if (status.IntegralStatus != VisualStatus.Green)
                    return true;
                return false;
            }
        }


        public double GetWindowWidth()
        {
            var opt = context.OptionsAccessor.GetSwitchWindowPlacement();
            return opt.Width;
        }

        public void SetWindowWidth(double width)
        {
            // Only the width is stored; the other placement values are fixed at 0.0 and false.
            var location = new WindowPlacement(width, 0.0, false);
            context.OptionsAccessor.SetSwitchWindowPlacement(location);
        }


        private readonly CommandContext context;

        private readonly SvnClient client;
        private readonly AutomaticConflictResolver autoConflictResolver;

        public IReadOnlyCollection<string> GetConflicts()
        {
            return autoConflictResolver.GetConflictedPaths();
        }

        public SwitchViewModel(CommandContext context, WcRootSet wcRoots, string url)
        {
            this.context = context;
            this.url = url;

            this.client = new SvnClient();
            // The resolver shares this client, and Dispose releases the resolver before the
            // client.
            this.autoConflictResolver = new AutomaticConflictResolver(wcRoots, client);

            if (wcRoots.PrimaryRootPath == null)
                throw new InvalidOperationException();
            this.WcRootPath = wcRoots.PrimaryRootPath;
        }

        #region Dispose

        public void Dispose()
        {
            autoConflictResolver.Dispose();
            client.Dispose();
        }

        #endregion

        /// <summary>
        /// Returns true and updates URL only when the browse dialog yields a URL. The dialog starts
        /// from the trimmed current URL.
        /// </summary>
        public bool Browse(nint parentHandle)
        {
            using (var dlg = BrowseDialog.Create(context.VisualStudio.DpiHelper, context.VisualStudio.ImageService))
            {
                using (var browseDialogController = new BrowseController(context.UIFactory, GetURL(), dlg, new WindowWrapper(parentHandle)))
                {
                    browseDialogController.Exec();
                    var selectedUrl = browseDialogController.GetSelectedUrl();
                    if (selectedUrl != null)
                    {
                        this.URL = selectedUrl;
                        return true;
                    }
                }
            }
            return false;
        }

        public void Switch()
        {
            using (var statusModel = new OperationStatusViewModel("Switching...", true, "Cancelling..."))
            {
                // The status model is disposed once the modal operation returns, whether the
                // switch succeeded or not.
                var view = context.UIFactory.CreateOperationStatusView(statusModel);
                ModalOperationSite.Execute((site, ct) => RunSwitchAsync(site, ct), view, statusModel, context.VisualStudio, ProgressDialogDelay.Short);
            }
        }

        private async Task RunSwitchAsync(IOperationExecutorSite site, CancellationToken cancellationToken)
        {
            site.SetProgress("Preparing...");
            var messageBuilder = new NotifyMessageBuilder();

            // The resolver is reset before each run so its state from an earlier switch does not
            // carry over.
            this.autoConflictResolver.Reset();


            var activateFlags = context.OptionsAccessor.GetAlwaysShowCommandLogFlag() ? ActivateWindow.AlwaysShow : ActivateWindow.None;
            context.OutputWindow.Clear();
            context.OutputWindow.Activate(true, activateFlags);
            context.OutputWindow.Write(messageBuilder.GetSwitchStart(GetURL()));


            try
            {
                using (client.WithAuthCallbacks(site.SvnAuthCallbacks))
                {
                    using (client.WithItemOperationCallback(notify =>
                    {
                        // The switch itself runs inside Task.Run, so the callback hands its work
                        // to the thread helper, which moves to the main thread before writing to
                        // the output window.
                        context.ThreadHelper.Run(async () =>
                        {
                            var relativePath = NotifyMessageBuilder.GetRelativePath(this.WcRootPath, notify.Path);
                            site.SetProgress($"Path: {relativePath}");

                            var msg = messageBuilder.GetMessage(this.WcRootPath, notify);
                            // Items for which the builder returns null still update the progress
                            // text but write no output line.
                            if (msg != null)
                            {
                                await context.ThreadHelper.JTF.SwitchToMainThreadAsync();
                                context.OutputWindow.WriteLine(msg);
                            }
                        });
                    }))
                    {
                        using (client.WithProgressCallback((long progressDelta) =>
                        {
                            site.ReportProgress(progressDelta);
                        }))
                        {
                            // The dialog's cancellation token is passed to the client so that
                            // cancelling can stop the switch.
                            await Task.Run(() => client.Switch(this.WcRootPath, GetURL(), -1, cancellationToken));
                            context.VisualStudio.SetStatusText($"Switched working copy to '{this.GetURL()}'", false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A cancellation is rethrown without an error message. Any other failure is
                // written to the output window, which is then activated, before being rethrown.
                if (!e.IsCanceledError())
                {
                    if (e.IsSvnPathNotFoundError())
                    {
                        // When the target URL does not exist in the repository, it is removed from
                        // the URL storage kept in the user property bag under this repository
                        // root.
                        WcURLStorage.Remove(context.VisualStudio.UserPropertyBag, context.WCRootInfoProvider.ReposRootURL, GetURL());
                    }
                    var errormsg = ExceptionMessageRetriever.GetMessage(e);

                    context.OutputWindow.Write("Switch failed: {0}", errormsg);
                    context.OutputWindow.Activate(true, ActivateWindow.OnlyIfHasPendingText);
                }
                throw;
            }

            try
            {
                // Conflict handling is reached only after a successful switch, because a failed
                // one rethrows above.
                if (autoConflictResolver.HasWork())
                {
                    context.OutputWindow.WriteLine();
                    await autoConflictResolver.RunAsync(site, cancellationToken);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Every use of the URL in this class goes through this trim, so surrounding whitespace
        /// never reaches the client, the messages or the storage.
        /// </summary>
        private string GetURL() => URL.Trim();
    }
}
