/*
 * Switches the working copy root to a chosen repository URL through two modal dialogs and a
 * background operation. ExecImpl saves all documents and shows the switch dialog. Its OK button,
 * or its Loaded event when auto-start applies, calls DoSwitch, which shows the status dialog; that
 * dialog's load starts AsyncSwitchProc through BeginInvoke. Client callbacks from the worker
 * thread are marshalled to the UI thread by IThreadSwitcher. OnSwitchFinished then closes the
 * status dialog and runs AfterSwitch there. The Client, Canceler, conflict list and transfer
 * counter are shared between both threads.
 */
using System;
using System.Windows.Forms;
using PriveLix.VS.Interface;
using ManagedSVN;
using PriveLix.Utils;
using PriveLix.TSVN;
using PriveLix.UI;

namespace PriveLix.Core
{
    /// <summary>
    /// Controller for the Switch command.
    /// </summary>
    internal class SwitchController : IDisposable
    {
        /// <summary>
        /// Delegate types used to start AsyncSwitchProc with BeginInvoke and to pass typed calls to
        /// IThreadSwitcher.Invoke.
        /// </summary>
        private delegate void AfterSwitchDelegate(Exception e);
        private delegate void AsyncSwitchProcDelegate(String wcPath, String wcUrl);
        private delegate void OutputDelegate(string path, string log);
        private delegate void TransferOutputDelegate(string text);

        #region Construction

        /// <summary>
        /// Creates a new Switch Controller.
        /// </summary>
        /// <param name="initUrl">The initial URL.</param>
        /// <param name="isUrlSelected">Is URL selected in WC browser.</param>
        /// <param name="switchDialog">Interface for the dialog showed by the command.</param>
        /// <param name="statusDialog">Interface for the status dialog showed by the command.</param>
        /// <param name="context">The context.</param>
        /// <param name="threadSwitcher">The <see cref="IThreadSwitcher"/> instance.</param>
        public SwitchController(string initUrl, bool isUrlSelected, ISwitchDialog switchDialog, IOperationStatusDialog statusDialog, CommandContext context, IThreadSwitcher threadSwitcher)
        {
            this.initUrl = initUrl;
            this.isUrlSelected = isUrlSelected;
            this.switchDialog = switchDialog;
            this.statusDialog = statusDialog;
            this.context = context;
            this.threadSwitcher = threadSwitcher;

            // Three status lines, one for each SLOT_ constant below; statusDialog.SetProgress is
            // handed to the StatusLineController as its line setter.
            statusLineController = new StatusLineController(3, 2, new SetLineDelegate(statusDialog.SetProgress));
            messageBuilder = new NotifyMessageBuilder();
            // One Client serves the whole lifetime of this instance. Its authentication callbacks
            // are attached here and removed in Dispose, so prompts can come during any switch it
            // runs.
            client = new Client();
            client.AuthSSLServerTrust += new AuthSSLServerTrustCallback(OnAuthSSLServerTrust);
            client.SimpleAuth += new SimpleAuthCallback(OnSimpleAuth);
            // Shared by the Cancel button handler, the Switch call and WriteOutput, which stops
            // updating the path line once it is cancelled.
            canceler = new Canceler();
            lastTransferred = 0;

            conflicts = new System.Collections.Generic.List<string>();
        }

        #endregion

        #region Public interface

        /// <summary>
        /// Executes this instance.
        /// </summary>
        public void Exec()
        {
            OperationWrapper.Run(new MethodInvoker(this.ExecImpl), context.VisualStudio, context.Coordinator, context.InternalDiffController, context.InternalDiffCommandExecutor);
        }

        #endregion

        #region Overrides from IDispose

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="SwitchController"/> instance. 
        /// </summary>
        public void Dispose()
        {
            // A new delegate instance removes the handler because delegate equality compares
            // target and method.
            this.client.AuthSSLServerTrust -= new AuthSSLServerTrustCallback(OnAuthSSLServerTrust);
            this.client.SimpleAuth -= new SimpleAuthCallback(OnSimpleAuth);
            this.client.Dispose();
            this.canceler.Dispose();
        }

        #endregion

        #region Implementation

        #region Public interface implementation

        private void ExecImpl()
        {
            // Returns without showing any dialog when SaveAll reports false.
            if (!this.context.VisualStudio.SaveAll())
                return;

            // The conflict list lives as long as the instance, so it is emptied before each dialog
            // session.
            conflicts.Clear();

            switchDialog.SelectedURL = this.initUrl;
            switchDialog.SetWorkingCopyPath(WcRootPath);
            switchDialog.ShowChangedWCWarning(IsWcChanged);
            // Handlers are attached only while the modal dialog is open and are removed after
            // ShowModalDialog returns, so repeated Exec calls do not pile up duplicate
            // subscriptions.
            switchDialog.OkButtonClicked += new MethodInvoker(this.OnCommandDialogOkButtonClicked);
            switchDialog.Loaded += new MethodInvoker(this.OnSwitchDialogLoaded);
            switchDialog.URLChanged += new MethodInvoker(this.OnUrlChanged);
            switchDialog.BrowseClicked += new MethodInvoker(this.OnBrowseClicked);
            switchDialog.ShowModalDialog(context.VisualStudio.GetMainWindow());
            switchDialog.BrowseClicked -= new MethodInvoker(this.OnBrowseClicked);
            switchDialog.URLChanged -= new MethodInvoker(this.OnUrlChanged);
            switchDialog.Loaded -= new MethodInvoker(this.OnSwitchDialogLoaded);
            switchDialog.OkButtonClicked -= new MethodInvoker(this.OnCommandDialogOkButtonClicked);
        }

        private string WcRootPath
        {
            get 
            {
                return context.WcRootControl.GetWCRootDirectory();
            }
        }

        private bool IsWcChanged
        {
            get 
            {
                // Any integral status other than Green counts as changed. This both shows the
                // warning and blocks the immediate-switch path in OnSwitchDialogLoaded.
                return context.StatusProvider.GetWCStatus().IntegralStatus != VisualStatus.Green; 
            }
        }

        private void OnCommandDialogOkButtonClicked()
        {
            this.DoSwitch();
        }

        private void DoSwitch()
        {
            try
            {
                // Resets per-run state. OnProgress keeps the largest byte count it has seen, so a
                // value left from an earlier run would otherwise be shown.
                lastTransferred = 0;
                messageBuilder.Reset();

                IOptionsAccessor optionsAccessor = context.OptionsAccessor;

                context.Coordinator.OutputWindow.Clear();
                // The always-show-log option picks the ActivateWindow mode; both branches activate
                // the output window.
                if (optionsAccessor.GetAlwaysShowCommandLogFlag())
                    context.Coordinator.OutputWindow.Activate(true, ActivateWindow.Pane);
                else
                    context.Coordinator.OutputWindow.Activate(true, ActivateWindow.Window);
                context.Coordinator.OutputWindow.Write(messageBuilder.GetSwitchStart(switchDialog.SelectedURL));

                // DialogLoaded starts the background switch, so the operation begins only once
                // this modal dialog is up. ShowModalDialog blocks until OnSwitchFinished closes
                // the dialog through threadSwitcher.
                statusDialog.DialogLoaded += new MethodInvoker(this.OnStatusDialogLoaded);
                statusDialog.CancelButtonClicked += new DialogCancelButtonClickedDelegate(this.OnStatusCancelButtonClicked);
                statusDialog.ShowModalDialog(context.VisualStudio.GetMainWindow());
                statusDialog.DialogLoaded -= new MethodInvoker(this.OnStatusDialogLoaded);
                statusDialog.CancelButtonClicked -= new DialogCancelButtonClickedDelegate(this.OnStatusCancelButtonClicked);
                return;
            }
            catch (Exception ex)
            {
                // Only failures while setting up the output window or dialogs land here; switch
                // errors raised on the worker thread are handled in AfterSwitch.
                Log.ReportException(ex);
                switchDialog.ShowErrorMessageBox(ExceptionMessageRetriever.GetMessage(ex));
            }
        }

        private void OnStatusDialogLoaded()
        {
            statusDialog.SetTitle("Switching...");
            statusLineController.SetSlot(SLOT_PREPARE, "Preparing...");
            AsyncSwitchProcDelegate proc = new AsyncSwitchProcDelegate(this.AsyncSwitchProc);
            // The path and URL are read here on the UI thread before the worker starts. The
            // delegate itself is passed as AsyncState so OnSwitchFinished can call EndInvoke on
            // it.
            proc.BeginInvoke(
                    /* wcPath */ this.WcRootPath,
                    /* wcUrl */ switchDialog.SelectedURL,
                    new AsyncCallback(this.OnSwitchFinished),
                    proc);
        }

        /// <summary>
        /// Returning false goes back to the dialog through its cancel delegate. The switch stops
        /// when the Client sees the Canceler, and AfterSwitch answers the resulting cancellation
        /// error by closing the switch dialog with false.
        /// </summary>
        private bool OnStatusCancelButtonClicked()
        {
            statusLineController.ClearSlot(SLOT_PREPARE);
            statusLineController.SetSlot(SLOT_PATH, "Canceling...");
            canceler.Cancel();
            return false;
        }

        /// <summary>
        /// Runs on the worker thread. The notification handlers are attached only for this call and
        /// removed in finally, so they are detached even when Switch throws; the exception still
        /// reaches EndInvoke.
        /// </summary>
        private void AsyncSwitchProc(String wcPath, String wcUrl)
        {
            try
            {
                client.ItemOperation += new ItemOperationCallback(OnItemOperation);
                client.Progress += new ProgressCallback(OnProgress);
                client.Switch(wcPath, wcUrl, -1, canceler);
            }
            finally
            {
                client.Progress -= new ProgressCallback(OnProgress);
                client.ItemOperation -= new ItemOperationCallback(OnItemOperation);
            }
        }

        /// <summary>
        /// Completion callback on the worker thread. EndInvoke rethrows any exception from
        /// AsyncSwitchProc, which is captured here instead of escaping the thread. The status
        /// dialog is closed first, then AfterSwitch handles the outcome, both on the UI thread.
        /// </summary>
        private void OnSwitchFinished(IAsyncResult ar)
        {
            AsyncSwitchProcDelegate _delegate = (AsyncSwitchProcDelegate)ar.AsyncState;
            Exception occurredException = null;
            try
            {
                _delegate.EndInvoke(ar);
            }
            catch (Exception ex)
            {
                occurredException = ex;
            }
            threadSwitcher.Invoke(new MethodInvoker(statusDialog.CloseDialog));
            threadSwitcher.Invoke(new AfterSwitchDelegate(AfterSwitch), occurredException);
        }

        /// <summary>
        /// A cancellation closes the switch dialog with false and reports nothing. Any other error
        /// is logged, written to the output window and shown in a message box, and the switch
        /// dialog stays open. Success closes it with true. A path-not-found error also drops the
        /// selected URL from the stored URLs for the repository root.
        /// </summary>
        private void AfterSwitch(Exception occurredException)
        {
            if (occurredException != null)
            {
                if (PriveLix.Utils.ExceptionMessageRetriever.IsCanceledError(occurredException))
                {
                    switchDialog.CloseDialog(false);
                }
                else
                {
                    if (PriveLix.Utils.ExceptionMessageRetriever.IsPathNotFoundError(occurredException))
                    {
                        WcURLStorage.Remove(context.VisualStudio.UserPropertyBag, context.Coordinator.ReposRootURL, switchDialog.SelectedURL);
                    }

                    Log.ReportException(occurredException);
                    string errorMessage = ExceptionMessageRetriever.GetMessage(occurredException);
                    context.Coordinator.OutputWindow.Write(string.Format("Switch failed: {0}", errorMessage));
                    context.Coordinator.OutputWindow.Activate(true, ActivateWindow.ActiveView);
                    OnShowErrorMessageBox(errorMessage);
                }
            }
            else
            {
                switchDialog.CloseDialog(true);
            }

            // Conflicts are handled whatever the outcome, including after cancel or error, because
            // notifications received before a failure are kept. The notice dialog can be turned
            // off through its ShowAgain choice, but the TortoiseSVN status window for the
            // conflicted paths is started whenever the list is non-empty.
            if (conflicts.Count > 0)
            {
                IOptionsAccessor optionsAccessor = context.OptionsAccessor;
                if (!optionsAccessor.GetSuppressConflictFileNotificationFlag())
                {

                    using (SwitchConflictDialog dialog = new SwitchConflictDialog())
                    {
                        dialog.ShowDialog();
                        if (!dialog.ShowAgain)
                        {
                            optionsAccessor.SetSuppressConflictFileNotificationFlag(true);
                        }
                    }
                }

                context.TortoiseSvn.RepoStatusSync(conflicts.ToArray()).Start();
            }
        }

        #region Switch Dialog event handlers

        private void OnSwitchDialogLoaded()
        {
            IOptionsAccessor optionsAccessor = context.OptionsAccessor;
            // Auto-start needs all three: a preselected URL, a working copy with no changes, and
            // the option set. DoSwitch then runs inside the switch dialog's Loaded event.
            if (isUrlSelected && !IsWcChanged && optionsAccessor.GetStartSwitchImmediatelyFlag())
                DoSwitch();
        }

        private void OnUrlChanged()
        {
            // OK is enabled only for a non-empty URL.
            switchDialog.EnableOK(switchDialog.SelectedURL.Length > 0);
        }

        private void OnBrowseClicked()
        {
            try
            {
                using (BrowseDialog dialog = new BrowseDialog())
                {
                    using (BrowseController ctrl = new BrowseController(switchDialog.SelectedURL, dialog, switchDialog.Window))
                    {
                        ctrl.Exec();
                        String selectedUrl = ctrl.GetSelectedUrl();
                        // A null result leaves the URL field unchanged.
                        if (selectedUrl != null)
                        {
                            switchDialog.SelectedURL = selectedUrl;
                            switchDialog.SelectURL();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Browser errors are shown, and focus goes back to the URL field.
                switchDialog.ShowErrorMessageBox(ExceptionMessageRetriever.GetMessage(ex));
                switchDialog.SelectURL();
            }
        }

        #endregion

        #region Dialogs communication

        private void OnShowErrorMessageBox(String message)
        {
            // Shows the error on the UI thread through threadSwitcher.
            threadSwitcher.Invoke(new ShowErrorMessageBoxHandler(switchDialog.ShowErrorMessageBox), message);
        }

        #endregion

        #region Authentication

        private SimpleCredentials DoSimpleAuth(String realm, SimpleCredentials initialCreds)
        {
            return SimpleAuthDialog.AskSimpleCredentials(this.context.VisualStudio.GetMainWindow(), realm, initialCreds);
        }

        /// <summary>
        /// Called by the Client on the worker thread. The credential dialog is shown on the UI
        /// thread, and its result goes back to the Client after the user answers.
        /// </summary>
        private SimpleCredentials OnSimpleAuth(String realm, SimpleCredentials initialCreds)
        {
            SimpleAuthCallback _delegate = new SimpleAuthCallback(DoSimpleAuth);
            return (SimpleCredentials)threadSwitcher.Invoke(_delegate, realm, initialCreds);
        }

        private bool DoConfirmSSLServerTrust(String message)
        {
            return MessageBox.Show(this.context.VisualStudio.GetMainWindow(), message, "PriveLix", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
        }

        private SSLServerTrustCredentials OnAuthSSLServerTrust(String realm, SSLServerCertInfo certInfo, SSLServerTrustCredentials initialCreds)
        {
            // A No answer returns null. A Yes answer accepts the certificate and passes back the
            // original failure flags.
            if (!(bool)threadSwitcher.Invoke(new ShowWarningMessageBoxHandler(DoConfirmSSLServerTrust), PromptCredentials.SSLServerTrustQuestion(realm)))
                return null;
            return new SSLServerTrustCredentials(initialCreds.Failures, false/*do not trust permanently*/);
        }

        #endregion

        /// <summary>
        /// Runs on the worker thread for each item notification. A path counts as conflicted when
        /// either its content or its properties conflict.
        /// </summary>
        private void OnItemOperation(WcNotify notify)
        {
            // Detect conflicts
            if (notify.ContentState == NotifyState.Conflicted || notify.PropState == NotifyState.Conflicted)
                conflicts.Add(notify.path);

            // In "Preparing..." state
            string path = string.Format("Path: {0}", NotifyMessageBuilder.GetRelativePath(WcRootPath, notify.path));

            // Command output
            string message = messageBuilder.GetMessage(WcRootPath, notify);

            // As a result, this thread will wait for Invoke function to finish.
            // The Invoke function needs another thread.
            threadSwitcher.Invoke(new OutputDelegate(WriteOutput), path, message);
        }

        /// <summary>
        /// Runs on the UI thread. Empty log texts are not written, and after Cancel the path line
        /// keeps showing "Canceling..." instead of the latest path.
        /// </summary>
        private void WriteOutput(string path, string log)
        {
            if (log.Length > 0)
                context.Coordinator.OutputWindow.Write(string.Format("{0}\r\n", log));

            if (!canceler.IsCanceled)
            {
                statusLineController.ClearSlot(SLOT_PREPARE);
                statusLineController.SetSlot(SLOT_PATH, path);
            }
        }

        private void OnProgress(long progress)
        {
            // Keeps the largest value seen, so the shown total never drops; e.g. reports of 4096
            // then 1024 still show 4096.
            lastTransferred = Math.Max(lastTransferred, progress);

            string transferred = string.Format("Transferred: {0}.", NotifyMessageBuilder.GetTransferredMessage(lastTransferred));
            threadSwitcher.Invoke(new TransferOutputDelegate(this.WriteTransferred), transferred);
        }

        private void WriteTransferred(string text)
        {
            // Unlike WriteOutput, this updates the transferred line even after Cancel.
            statusLineController.ClearSlot(SLOT_PREPARE);
            statusLineController.SetSlot(SLOT_TRANSFERRED, text);
        }

        #endregion

        #endregion

        #region Fields

        /// <summary>
        /// Line indexes into the three-line status display built in the constructor.
        /// </summary>
        private const int SLOT_PREPARE = 0;
        private const int SLOT_PATH = 1;
        private const int SLOT_TRANSFERRED = 2;

        private readonly bool isUrlSelected;
        private readonly ISwitchDialog switchDialog;
        private readonly IOperationStatusDialog statusDialog;
        private readonly CommandContext context;
        private readonly IThreadSwitcher threadSwitcher;
        private readonly NotifyMessageBuilder messageBuilder;
        private readonly Client client;
        private readonly Canceler canceler;
        private readonly StatusLineController statusLineController;
        private long lastTransferred;

        private readonly string initUrl;

        private readonly System.Collections.Generic.List<string> conflicts;
        #endregion
    }
}
