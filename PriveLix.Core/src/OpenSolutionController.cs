/*
 * Drives the checkout dialog from the UI thread while the checkout itself runs on a thread-pool
 * thread. Exec fills the dialog, attaches the handlers and blocks in the modal dialog. OK starts
 * AsyncCheckout through delegate BeginInvoke, and OnCheckoutFinished hands its result or exception
 * back through the thread switcher to AfterCheckout. Executor callbacks for progress and
 * credentials also arrive on the worker and are marshaled the same way. checkoutInProgress,
 * cancelRequested and solutionToOpen carry state between these steps, and the solution opens only
 * after the dialog has returned.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ManagedSVN;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    /// <summary>
    /// Runs "Get Solution from Subversion": fills the dialog from the remembered checkout folder and
    /// the TortoiseSVN URL history, checks out on a worker thread while the dialog shows progress,
    /// and opens the first solution found in the new working copy.
    /// </summary>
    public class OpenSolutionController
    {
        private readonly IOpenSolutionExecutor executor;
        private readonly IOptionsAccessor optionsAccessor;
        private readonly CommandContext context;
        private readonly IOpenSolutionDialog dialog;
        private readonly IThreadSwitcher threadSwitcher;
        private readonly IWin32Window ownerWindow;
        /// <summary>
        /// Handed to the executor on the worker thread; it wraps context.Logger so that logging
        /// goes through the thread switcher.
        /// </summary>
        private readonly ILogger loggerProxy;

        /// <summary>
        /// Set on the UI thread when the checkout starts and cleared in AfterCheckout; the cancel
        /// handler reads it to decide whether the dialog may close.
        /// </summary>
        private bool checkoutInProgress;
        /// <summary>
        /// Tells a user-requested cancel apart from a real failure once the worker ends with an
        /// exception.
        /// </summary>
        private bool cancelRequested;
        /// <summary>
        /// Stays null unless a checkout succeeded and found at least one solution.
        /// </summary>
        private string solutionToOpen;

        private delegate string[] AsyncCheckoutDelegate(string repositoryUrl, string wcRoot);
        private delegate void AfterCheckoutDelegate(string[] solutions, Exception e);
        private delegate void ShowPathDelegate(string format, string path);

        public OpenSolutionController(IOpenSolutionExecutor executor, IOptionsAccessor optionsAccessor, CommandContext context,
            IOpenSolutionDialog dialog, IThreadSwitcher threadSwitcher, IWin32Window ownerWindow)
        {
            this.executor = executor;
            this.optionsAccessor = optionsAccessor;
            this.context = context;
            this.dialog = dialog;
            this.threadSwitcher = threadSwitcher;
            this.ownerWindow = ownerWindow;
            this.loggerProxy = new ThreadSwitchLoggerProxy(context.Logger, threadSwitcher);
        }

        public void Exec()
        {
            // A null or empty remembered folder falls back to the Visual Studio projects
            // directory.
            string location = optionsAccessor.GetProjectsCheckoutDir();
            if (String.IsNullOrEmpty(location))
                location = context.VisualStudio.GetProjectsDirectory();

            string[] urls = context.TortoiseSvn.GetRepoURLHistory("");
            // The first history entry becomes the default URL, or an empty string when the history
            // is empty.
            dialog.RepositoryURL = urls.Length > 0 ? urls[0] : "";
            dialog.SolutionLocation = location;
            dialog.SolutionName = ProposeSolutionName(location);
            // Run once by hand so that the OK button and the hint match the initial values before
            // the user edits anything.
            OnWcRootChanged();

            dialog.RepoListClicked += OnRepoListClicked;
            dialog.RepoBrowserClicked += OnRepoBrowserClicked;
            dialog.LocationBrowseClicked += OnLocationBrowseClicked;
            dialog.WcRootChanged += OnWcRootChanged;
            dialog.OkButtonClicked += OnOkButtonClicked;
            dialog.CancelButtonClicked += OnCancelButtonClicked;
            executor.SimpleAuth += OnSimpleAuth;
            executor.AuthSSLServerTrust += OnAuthSSLServerTrust;
            executor.ItemOperation += OnItemOperation;

            DialogResult result;
            // The finally block detaches every handler in reverse order even if the dialog throws,
            // so the executor and dialog keep no references to this controller.
            try
            {
                result = dialog.ShowModalDialog(ownerWindow);
            }
            finally
            {
                executor.ItemOperation -= OnItemOperation;
                executor.AuthSSLServerTrust -= OnAuthSSLServerTrust;
                executor.SimpleAuth -= OnSimpleAuth;
                dialog.CancelButtonClicked -= OnCancelButtonClicked;
                dialog.OkButtonClicked -= OnOkButtonClicked;
                dialog.WcRootChanged -= OnWcRootChanged;
                dialog.LocationBrowseClicked -= OnLocationBrowseClicked;
                dialog.RepoBrowserClicked -= OnRepoBrowserClicked;
                dialog.RepoListClicked -= OnRepoListClicked;
            }

            // Only AfterCheckout sets solutionToOpen; a checkout that found no solution still
            // closes the dialog but opens nothing.
            if (result == DialogResult.OK && solutionToOpen != null)
                context.VisualStudio.OpenSolution(solutionToOpen);
        }

        private static string ProposeSolutionName(string location)
        {
            string path = FileUtils.GetNumberedPathName(location, "Project{0}", 1000);
            // A null result gives an empty name; otherwise the name is the found path relative to
            // location.
            return path == null ? "" : FileUtils.GetRelativePath(location, path);
        }

        private string WcRoot
        {
            // Both parts are trimmed first, e.g. " C:\Src " and "Project1 " give C:\Src\Project1.
            get { return Path.Combine(dialog.SolutionLocation.Trim(), dialog.SolutionName.Trim()); }
        }

        private void OnRepoListClicked()
        {
            dialog.SetRepositoryUrlList(context.TortoiseSvn.GetRepoURLHistory(""));
        }

        private void OnRepoBrowserClicked()
        {
            PathCommandTargetProvider provider = new PathCommandTargetProvider(dialog.RepositoryURL, TargetKind.File);
            new UrlRepoBrowserCommand(context, provider).Exec();
        }

        private void OnLocationBrowseClicked()
        {
            using (FolderBrowserDialog browser = new FolderBrowserDialog())
            {
                browser.SelectedPath = dialog.SolutionLocation;
                if (browser.ShowDialog(dialog) != DialogResult.OK)
                    return;

                dialog.SolutionLocation = browser.SelectedPath;
                // A name the user typed is kept when the folder changes; only an unedited name is
                // proposed again.
                if (!dialog.SolutionNameModified)
                    dialog.SolutionName = ProposeSolutionName(browser.SelectedPath);
            }
        }

        private void OnWcRootChanged()
        {
            bool valid = OpenSolutionVerificator.VerifyNameLocation(dialog);
            dialog.EnableOK(valid);
            if (valid)
                dialog.ShowMessageText(OpenSolutionPrompts.WcRootLocationHint(), WcRoot);
            else
                dialog.ShowMessageText(String.Empty);
        }

        private void OnOkButtonClicked()
        {
            // Full verification with Visual Studio; if it fails nothing starts and the dialog
            // stays as it is.
            if (!OpenSolutionVerificator.VerifyDialogFields(dialog, context.VisualStudio))
                return;

            // The flag is set before the worker starts so that a cancel arriving mid-checkout sees
            // it; cancelRequested is reset so that an earlier cancel does not carry over.
            checkoutInProgress = true;
            cancelRequested = false;
            dialog.EnableControls(false);
            dialog.ShowProgressAnimation(true);
            dialog.ShowMessageText(OpenSolutionPrompts.PreparingToCheckout());

            AsyncCheckoutDelegate checkout = AsyncCheckout;
            // URL and WcRoot are read here on the UI thread. The delegate passes itself as the
            // async state so that OnCheckoutFinished can call EndInvoke on it.
            checkout.BeginInvoke(dialog.RepositoryURL.Trim(), WcRoot, OnCheckoutFinished, checkout);
        }

        private string[] AsyncCheckout(string repositoryUrl, string wcRoot)
        {
            // Runs on the worker thread; any exception from these three calls surfaces at
            // EndInvoke.
            executor.PrepareWcRoot(wcRoot, loggerProxy);
            executor.DoCheckout(repositoryUrl, wcRoot, loggerProxy);
            return executor.FindSolutions(wcRoot);
        }

        private void OnCheckoutFinished(IAsyncResult ar)
        {
            AsyncCheckoutDelegate checkout = (AsyncCheckoutDelegate)ar.AsyncState;
            string[] solutions = null;
            Exception occurredException = null;
            try
            {
                // EndInvoke rethrows the worker's exception; it is caught and passed on rather
                // than left to escape on the callback thread.
                solutions = checkout.EndInvoke(ar);
            }
            catch (Exception e)
            {
                occurredException = e;
            }

            // Dialog updates must happen on the UI thread, so the result is marshaled there.
            threadSwitcher.Invoke(new AfterCheckoutDelegate(AfterCheckout), solutions, occurredException);
        }

        private void AfterCheckout(string[] solutions, Exception occurredException)
        {
            // Cleared first, so that from now on the cancel handler lets the dialog close.
            checkoutInProgress = false;
            dialog.ShowProgressAnimation(false);
            dialog.EnableControls(true);

            if (occurredException != null)
            {
                // A cancellation error, or any failure after the user asked to cancel, closes the
                // dialog with false and shows no error.
                if (PriveLix.Utils.ExceptionMessageRetriever.IsCanceledError(occurredException) || cancelRequested)
                {
                    dialog.CloseDialog(false);
                    return;
                }

                // Other failures are logged and shown, and the dialog stays open with its controls
                // enabled so the user can try again.
                Log.ReportException(occurredException);
                dialog.ShowMessageText(String.Empty);
                dialog.ShowErrorMessageBox(ExceptionMessageRetriever.GetMessage(occurredException));
                return;
            }

            // The folder and the URL are remembered only after a successful checkout.
            optionsAccessor.SetProjectsCheckoutDir(dialog.SolutionLocation.Trim());
            context.TortoiseSvn.AddUrlToRepoHistory("", dialog.RepositoryURL.Trim());

            if (solutions.Length == 0)
            {
                context.Logger.ShowMessage(OpenSolutionPrompts.SolutionIsNotFound());
            }
            else
            {
                context.Logger.LogOutput(OpenSolutionPrompts.Success() + "\n");
                // With several solutions, the first one returned by FindSolutions is opened.
                solutionToOpen = solutions[0];
            }
            dialog.CloseDialog(true);
        }

        /// <summary>
        /// While a checkout runs, closing asks to terminate it and waits for it to stop; the dialog
        /// closes when the checkout has ended.
        /// </summary>
        private bool OnCancelButtonClicked()
        {
            // Returning true lets the dialog close; false keeps it open.
            if (!checkoutInProgress)
                return true;

            if (dialog.ShowYesNoMessageBox(OpenSolutionPrompts.TerminateConfirmation()))
            {
                cancelRequested = true;
                dialog.ShowMessageText(OpenSolutionPrompts.CheckoutCanceling());
                // The dialog is not closed here; AfterCheckout closes it once the worker ends.
                executor.CancelCheckout();
            }
            return false;
        }

        private void OnItemOperation(WcNotify notify)
        {
            // Progress notifications come from the worker thread, so the status text is updated
            // through the thread switcher.
            threadSwitcher.Invoke(new ShowPathDelegate(dialog.ShowMessageText), "Checking out {0}", notify.path);
        }

        private SimpleCredentials OnSimpleAuth(string realm, SimpleCredentials initialCreds)
        {
            SimpleAuthCallback callback = dialog.DoSimpleAuth;
            // The prompt runs on the UI thread, and the worker gets the credentials the dialog
            // returns.
            return (SimpleCredentials)threadSwitcher.Invoke(callback, realm, initialCreds);
        }

        private SSLServerTrustCredentials OnAuthSSLServerTrust(string realm, SSLServerCertInfo certInfo, SSLServerTrustCredentials initialCreds)
        {
            // Yes accepts the certificate with the failures it reported; No returns null.
            if ((bool)threadSwitcher.Invoke(new ShowWarningMessageBoxHandler(dialog.ShowYesNoMessageBox), PromptCredentials.SSLServerTrustQuestion(realm)))
            {
                return new SSLServerTrustCredentials(initialCreds.Failures, false);
            }

            return null;
        }
    }
}
