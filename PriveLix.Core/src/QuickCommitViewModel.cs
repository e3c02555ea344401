/*
 * Commits new contents of one file from a dialog. CommitAsync prepares the output window and runs
 * Commit on a thread-pool thread while Visual Studio file reload is disabled. Commit writes the
 * contents to a temporary file and asks the client for a partial commit of the path from that
 * file. Callbacks passed to SvnClientSession bring authentication prompts back to the main thread
 * and turn notifications into progress text and output lines. CancelCommit uses the token source
 * that each CommitAsync call recreates, and Dispose releases the token source, the session and the
 * client.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PriveLix.Subversion;
using PriveLix.TSVN;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using NotifyAction = ManagedSVN.NotifyAction;

namespace PriveLix.Core
{
    public class QuickCommitViewModel : ObservableObject, IQuickCommitViewModel
    {
        private readonly CommandContext context;
        private readonly string path;
        private readonly string newContents;
        private readonly Encoding encoding;
        private readonly RepositoryRootInfo reposRoot;
        /// <summary>
        /// Created in the constructor, used for every commit made by this view model, and released
        /// only in Dispose.
        /// </summary>
        private readonly SvnClient client;
        private readonly SvnClientSession clientSession;
        private readonly NotifyMessageBuilder messageBuilder;
        private readonly string wcRoot;
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Null until a commit returns a result, and CommitSucceeded is derived from this.
        /// </summary>
        CommitResult commitResult;
        private bool commitInProgress;
        /// <summary>
        /// Reset at the start of each commit; the first OnProgress call sets it so that the
        /// handshake text is shown only once.
        /// </summary>
        private bool connectionEstablished;
        /// <summary>
        /// Recent messages are fetched on the first read of RecentMessages, not at construction.
        /// </summary>
        private readonly Lazy<string[]> recentMessages;

        public string FileName { get; }
        public string WcRootURL { get; }

        private string logMessage = "";
        public string LogMessage
        {
            get { return this.logMessage; }
            set { this.SetProperty(ref this.logMessage, value); }
        }

        private string progressMessage = "";
        public string ProgressMessage
        {
            get { return this.progressMessage; }
            private set { this.SetProperty(ref this.progressMessage, value); }
        }

        public bool CommitInProgress
        {
            get { return this.commitInProgress; }
            private set { this.SetProperty(ref this.commitInProgress, value); }
        }

        public IReadOnlyList<string> RecentMessages => this.recentMessages.Value;
        public bool CommitSucceeded => this.commitResult != null;

        private bool sideBySideView;
        public bool SideBySideView
        {
            get { return this.sideBySideView; }
            set
            {
                // The option is saved only when the value actually changes, because SetProperty
                // returns false for an equal value.
                if (this.SetProperty(ref this.sideBySideView, value))
                    context.OptionsAccessor.SetQuickCommitSideBySideMode(this.sideBySideView);
            }
        }

        public int LogMinSize { get; }

        public int LogWidthMarker { get; }

        public bool LogSpellCheckEnabled { get; }

        public string LogSpellCheckLanguage { get; }

        public WindowPlacement GetWindowPlacement() => context.OptionsAccessor.GetQuickCommitWindowPlacement();
        public void SetWindowPlacement(WindowPlacement windowPlacement) => context.OptionsAccessor.SetQuickCommitWindowPlacement(windowPlacement);

        public QuickCommitViewModel(CommandContext context, string path, string newContents, Encoding encoding, string wcRoot, string wcRootURL, RepositoryRootInfo reposRoot, ProjectProperties projectProperties)
        {
            this.context = context;
            this.path = path;
            this.newContents = newContents;
            this.encoding = encoding;
            this.wcRoot = wcRoot;
            this.reposRoot = reposRoot;
            this.client = new SvnClient();
            this.clientSession = new SvnClientSession(this.client, this.OnSimpleAuth, this.OnAuthSSLServerTrust, this.OnItemOperation, this.OnProgress);
            this.messageBuilder = new NotifyMessageBuilder();
            this.FileName = FileUtils.GetFileName(path);
            this.WcRootURL = wcRootURL;
            this.cancellationTokenSource = null;
            this.commitResult = null;
            this.sideBySideView = context.OptionsAccessor.IsQuickCommitSideBySideMode();
            this.recentMessages = new Lazy<string[]>(this.GetRecentMessages);

            this.LogMinSize = projectProperties.LogMinSize;
            this.LogWidthMarker = projectProperties.LogWidthMarker;

            // Always turns spell checking on. IfLanguageSpecified turns it on only for a nonzero
            // ProjectLanguage. Any other mode throws InvalidOperationException, so construction
            // fails.
            switch (context.TortoiseSvn.GetSpellCheckMode())
            {
                case TortoiseSvnSpellCheckMode.Always:
                    this.LogSpellCheckEnabled = true;
                    break;
                case TortoiseSvnSpellCheckMode.IfLanguageSpecified:
                    this.LogSpellCheckEnabled = (projectProperties.ProjectLanguage != 0);
                    break;
                default:
                    throw new InvalidOperationException();
            }

            // Null when the project has no recognised language.
            this.LogSpellCheckLanguage = projectProperties.GetProjectLanguageLocaleName();
        }

        public void Dispose()
        {
            if (this.cancellationTokenSource != null)
                this.cancellationTokenSource.Dispose();

            this.clientSession.Dispose();
            this.client.Dispose();
        }

        /// <summary>
        /// On success, writes the revision to the output window and status bar. It also warns with
        /// a message box about a post-commit hook error and about any post-processing error that is
        /// not a cancellation. On failure, it writes the message unless the failure was a
        /// cancellation, and then always rethrows, so the caller also sees cancellations.
        /// </summary>
        public async Task CommitAsync()
        {
            this.CommitInProgress = true;
            this.ProgressMessage = "Initializing...";
            this.connectionEstablished = false;

            this.messageBuilder.Reset();

            var activateWindow = this.context.OptionsAccessor.GetAlwaysShowCommandLogFlag()
                ? ActivateWindow.AlwaysVisible
                : ActivateWindow.Activate;

            this.context.OutputWindow.Clear();
            this.context.OutputWindow.Activate(true, activateWindow);
            this.context.OutputWindow.Write(this.messageBuilder.GetQuickCommitStart());

            try
            {
                // A fresh token source for every attempt means a cancellation from an earlier
                // attempt cannot affect this one.
                this.ResetCancellationToken();

                // File reload stays disabled only while the background commit runs, and is
                // restored before results are reported.
                using (context.VisualStudio.DisableFileReload())
                {
                    await Task.Run(this.Commit);
                }

                this.CommitInProgress = false;

                this.context.OutputWindow.WriteLine("Committed revision {0}.", commitResult.Revision);
                this.context.VisualStudio.SetStatusText(string.Format("Committed revision {0}", commitResult.Revision), false);

                if (commitResult.PostCommitHookError != null)
                {
                    var message = $"Commit succeeded, but {commitResult.PostCommitHookError}";
                    this.context.OutputWindow.WriteLine();
                    this.context.OutputWindow.WriteLine("Warning: {0}", message);
                    this.context.UIFactory.ShowMessageBox(message, MessageBoxConstants.Image.Warning, MessageBoxConstants.Button.OK, MessageBoxConstants.Result.Cancel);
                }

                if (commitResult.PostProcessException != null && !commitResult.PostProcessException.IsCanceledError())
                {
                    var message = $"Commit succeeded, but a post-processing error has occurred:\r\n{ExceptionMessageRetriever.GetMessage(commitResult.PostProcessException)}";
                    this.context.OutputWindow.WriteLine();
                    this.context.OutputWindow.WriteLine("Warning: {0}", message);
                    this.context.UIFactory.ShowMessageBox(message, MessageBoxConstants.Image.Warning, MessageBoxConstants.Button.OK, MessageBoxConstants.Result.Cancel);
                }
            }
            catch (Exception e)
            {
                this.CommitInProgress = false;

                if (!e.IsCanceledError())
                {
                    var message = ExceptionMessageRetriever.GetMessage(e);
                    this.context.OutputWindow.WriteLine("Commit failed: {0}", message);
                }

                throw;
            }
        }

        /// <summary>
        /// Needs the token source created by CommitAsync. The running commit reacts through the
        /// token passed to PartialCommit, and the text set here stays because the callbacks stop
        /// updating it once cancellation is requested.
        /// </summary>
        public void CancelCommit()
        {
            this.ProgressMessage = "Cancelling...";
            this.cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Stops silently when the installed TortoiseSVN fails validation against the highest
        /// working copy format. A corrupted installation gets an information box, and any other
        /// exception is logged and rethrown.
        /// </summary>
        public void ShowLog()
        {
            try
            {
                var wcRoots = this.context.WcRootControl.GetWCRoots();
                if (!TortoiseSvnUtils.ValidateInstalledVersion(this.context.VisualStudio.GetMainWindow().Handle, this.context.UIFactory, this.context.TortoiseSvn, wcRoots.MaxWCFormat))
                    return;

                var executor = this.context.TortoiseSvn.LogSync(this.wcRoot);
                var process = executor.Start();
                process.TryFocus();
            }
            catch (CorruptedTortoiseSvnException)
            {
                this.context.UIFactory.ShowMessageBox(TortoiseSvnPrompts.CorruptedInstallation(), MessageBoxConstants.Image.Information, MessageBoxConstants.Button.OK, MessageBoxConstants.Result.Cancel);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
                throw;
            }
        }

        private string[] GetRecentMessages()
        {
            var recentMessages = this.context.TortoiseSvn.GetRecentLogMessages(this.reposRoot.UUID);
            // A null result is turned into an empty array, so RecentMessages never returns null.
            return recentMessages ?? Array.Empty<string>();
        }

        /// <summary>
        /// Runs on a thread-pool thread, so LogMessage and the callbacks are reached off the main
        /// thread.
        /// </summary>
        private void Commit()
        {
            var tempPath = Path.GetTempFileName();
            try
            {
                File.WriteAllText(tempPath, this.newContents, this.encoding);
                this.commitResult = this.client.PartialCommit(this.path, tempPath, this.LogMessage, this.cancellationTokenSource.Token);
            }
            finally
            {
                // The temporary file is deleted even when the commit throws. A failed delete is
                // only logged, so it cannot replace the commit's own exception or result.
                try
                {
                    File.Delete(tempPath);
                }
                catch (Exception e)
                {
                    Log.ReportException(e);
                }
            }
        }

        private void ResetCancellationToken()
        {
            if (this.cancellationTokenSource != null)
            {
                this.cancellationTokenSource.Dispose();
                this.cancellationTokenSource = null;
            }

            this.cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// The client calls this on the commit thread. ThreadHelper.Run blocks that thread until
        /// the prompt on the main thread returns, and the switch honours the commit's cancellation
        /// token.
        /// </summary>
        private SSLServerTrustCredentials OnAuthSSLServerTrust(string realm, SSLServerCertInfo certInfo, SSLServerTrustCredentials initialCreds, CancellationToken cancellationToken)
        {
            return this.context.ThreadHelper.Run(async () =>
            {
                // Switch to the main thread to access UI (which *must* run on the main thread)
                await this.context.ThreadHelper.JTF.SwitchToMainThreadAsync(cancellationToken);

                return PromptCredentials.AskSSLServerTrust(this.context.UIFactory, realm, certInfo, initialCreds);
            });
        }

        private SimpleCredentials OnSimpleAuth(string realm, SimpleCredentials initialCreds, CancellationToken cancellationToken)
        {
            return this.context.ThreadHelper.Run(async () =>
            {
                // Switch to the main thread to access UI (which *must* run on the main thread)
                await this.context.ThreadHelper.JTF.SwitchToMainThreadAsync(cancellationToken);

                return PromptCredentials.AskSimpleCredentials(this.context.UIFactory, realm, initialCreds);
            });
        }

        private void OnItemOperation(WcNotify notify)
        {
            this.context.ThreadHelper.Run(async () =>
            {
                // Progress text is not updated after cancellation is requested, so "Cancelling..."
                // stays visible. Output lines are still written.
                if (!this.cancellationTokenSource.IsCancellationRequested)
                {
                    switch (notify.Action)
                    {
                        case NotifyAction.CommitPostfixTxdelta:
                            this.ProgressMessage = "Transmitting file data...";
                            break;

                        case NotifyAction.CommitFinalizing:
                            this.ProgressMessage = "Committing transaction...";
                            break;
                    }
                }

                var message = this.messageBuilder.GetMessage(this.wcRoot, notify);
                if (message != null)
                {
                    // Switch to the main thread to prevent possible deadlock with Output Window
                    await this.context.ThreadHelper.JTF.SwitchToMainThreadAsync();
                    this.context.OutputWindow.WriteLine(message);
                }
            });
        }

        /// <summary>
        /// Only the first call changes anything; later progress reports are ignored.
        /// </summary>
        private void OnProgress(long progressDelta)
        {
            if (!this.connectionEstablished)
            {
                this.connectionEstablished = true;

                if (!this.cancellationTokenSource.IsCancellationRequested)
                    this.ProgressMessage = "Performing handshake...";
            }
        }
    }
}
