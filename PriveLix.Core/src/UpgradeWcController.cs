/*
 * Upgrades an old-format Subversion working copy after asking the user, reporting progress in a
 * modal status dialog and in the output window. Exec replaces the stored root with
 * client.GetOldWcRoot, asks a Yes/No question that defaults to No, and hands Execute to
 * OperationWrapper.Run. Execute shows the status dialog, whose DialogLoaded event starts the
 * upgrade on a thread-pool thread through BeginInvoke; notifications, auth prompts and the final
 * result come back through threadSwitcher. The completion callback closes the dialog and reports
 * failures, while Cancel only signals the shared canceler. Dispose unhooks the client events and
 * releases the client and canceler.
 */
namespace PriveLix.Core  {
    using System;
    using PriveLix.VS.Interface;
    using ManagedSVN;
    using PriveLix.Utils;
    using System.Windows.Forms;

    public class UpgradeWcController : IDisposable {
        /// <summary>
        /// Indices of the two status lines: SLOT_PREPARE holds the startup text, SLOT_PATH the
        /// current item or the cancel notice.
        /// </summary>
        private const int SLOT_PREPARE = 0;
        private const int SLOT_PATH = 1;

        private readonly IOperationStatusDialog statusDialog;
        private readonly CommandContext context;
        private readonly IThreadSwitcher threadSwitcher;
        private readonly StatusLineController statusLineController;
        private readonly NotifyMessageBuilder messageBuilder;

        private readonly Client client;
        private readonly Canceler canceler;
        /// <summary>
        /// Starts as the root reported by WcRootControl, is replaced in Exec by
        /// client.GetOldWcRoot, and is then read by the callbacks raised during the upgrade to
        /// build messages.
        /// </summary>
        private string wcRoot;

        public UpgradeWcController(IOperationStatusDialog statusDialog, CommandContext context,
                                   IThreadSwitcher threadSwitcher) {
            this.statusDialog = statusDialog;
            this.context = context;
            this.threadSwitcher = threadSwitcher;

            this.statusLineController = new StatusLineController(2, 2, statusDialog.SetProgress);
            this.messageBuilder = new NotifyMessageBuilder();

            this.client = new Client();
            // The client raises these auth callbacks while it works; both handlers run their
            // prompts through threadSwitcher.
            this.client.AuthSSLServerTrust += OnAuthSSLServerTrust;
            this.client.SimpleAuth += OnSimpleAuth;

            this.canceler = new Canceler();

            this.wcRoot = context.WcRootControl.GetWCRootDirectory();
        }

        #region IDisposable Members

        public void Dispose() {
            this.client.AuthSSLServerTrust -= OnAuthSSLServerTrust;
            this.client.SimpleAuth -= OnSimpleAuth;
            this.client.Dispose();

            this.canceler.Dispose();
        }

        #endregion

        public void Exec() {
            wcRoot = client.GetOldWcRoot(wcRoot);

            string message = UpgradeWcMessages.UpgradeConfirmation(wcRoot);
            DialogResult dialogResult =
                MessageBox.Show(context.VisualStudio.GetMainWindow(), message, "PriveLix", MessageBoxButtons.YesNo,
                                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

            if (dialogResult != DialogResult.Yes) {
                return;
            }

            OperationWrapper.Run(Execute, context.VisualStudio, context.Coordinator, context.InternalDiffController,
                                 context.InternalDiffCommandExecutor);
        }

        private IOutputWindow OutputWindow {
            get { return context.Coordinator.OutputWindow; }
        }

        /// <summary>
        /// Dialog events are hooked only while the modal dialog is up. RestartSubsystems follows
        /// whether the upgrade succeeded, failed or was cancelled, because those outcomes are
        /// reported from AfterUpgrade rather than thrown here; exceptions raised on this path are
        /// logged and shown in a message box.
        /// </summary>
        private void Execute() {
            try {
                InitOutputWindow();

                statusDialog.DialogLoaded += OnStatusDialogLoaded;
                statusDialog.CancelButtonClicked += OnStatusCancelButtonClicked;
                statusDialog.ShowModalDialog(context.VisualStudio.GetMainWindow());
                statusDialog.DialogLoaded -= OnStatusDialogLoaded;
                statusDialog.CancelButtonClicked -= OnStatusCancelButtonClicked;

                context.Coordinator.RestartSubsystems();
            } catch (Exception e) {
                Log.ReportException(e);
                ShowErrorMessage(ExceptionMessageRetriever.GetMessage(e));
            }
        }

        private void InitOutputWindow() {
            this.OutputWindow.Clear();
            this.OutputWindow.Activate(true,
                                       context.OptionsAccessor.GetAlwaysShowCommandLogFlag()
                                           ? ActivateWindow.OnlyIfHidden
                                           : ActivateWindow.No);
            this.OutputWindow.Write(UpgradeWcMessages.OutputWindowHeader(wcRoot));
        }

        private void OnStatusDialogLoaded() {
            statusDialog.SetTitle(UpgradeWcMessages.ProgressTitle());
            statusLineController.SetSlot(SLOT_PREPARE, "Preparing...");

            // BeginInvoke runs AsyncUpgradeProc on a thread-pool thread and passes the delegate
            // itself as the async state, so OnUpgradeFinished can call EndInvoke on the same
            // instance.
            AsyncUpgradeProcDelegate proc = AsyncUpgradeProc;
            proc.BeginInvoke(wcRoot, OnUpgradeFinished, proc);
        }

        /// <summary>
        /// Returning false keeps the dialog open: cancelling only signals canceler, and
        /// OnUpgradeFinished closes the dialog once UpgradeWc has stopped.
        /// </summary>
        private bool OnStatusCancelButtonClicked() {
            statusLineController.ClearSlot(SLOT_PREPARE);
            statusLineController.SetSlot(SLOT_PATH, "Canceling...");
            canceler.Cancel();

            // suppress closing
            return false;
        }

        delegate void AsyncUpgradeProcDelegate(String wcPath);

        /// <summary>
        /// ItemOperation is hooked only for this run; the finally unhooks it even when UpgradeWc
        /// throws, and that exception then surfaces from EndInvoke in OnUpgradeFinished.
        /// </summary>
        private void AsyncUpgradeProc(String wcPath) {
            try {
                client.ItemOperation += OnItemOperation;
                client.UpgradeWc(wcPath, canceler);
            } finally {
                client.ItemOperation -= OnItemOperation;
            }
        }

        /// <summary>
        /// Builds both texts on the calling thread and passes them to WriteOutput through
        /// threadSwitcher.
        /// </summary>
        private void OnItemOperation(WcNotify notify) {
            string dialogMessage = UpgradeWcMessages.PathUpgradedMessage(wcRoot, notify.path);
            string logMessage = messageBuilder.GetMessage(wcRoot, notify);

            threadSwitcher.Invoke(new OutputDelegate(WriteOutput), dialogMessage, logMessage);
        }

        delegate void OutputDelegate(string dialogMessage, string logMessage);

        /// <summary>
        /// Log lines keep being written after a cancel, but the status line is then left showing
        /// "Canceling..." instead of being overwritten by the next path.
        /// </summary>
        private void WriteOutput(string dialogMessage, string logMessage) {
            if (!String.IsNullOrEmpty(logMessage)) {
                OutputWindow.Write(String.Format("{0}\r\n", logMessage));
            }

            if (canceler.IsCanceled) {
                return;
            }

            statusLineController.ClearSlot(SLOT_PREPARE);
            statusLineController.SetSlot(SLOT_PATH, dialogMessage);
        }

        /// <summary>
        /// Runs when AsyncUpgradeProc ends. EndInvoke rethrows anything the upgrade threw, and that
        /// exception is kept and passed on rather than thrown here. The dialog is closed first,
        /// then AfterUpgrade reports the outcome, both through threadSwitcher.
        /// </summary>
        private void OnUpgradeFinished(IAsyncResult ar) {
            AsyncUpgradeProcDelegate proc = (AsyncUpgradeProcDelegate) ar.AsyncState;
            Exception occurredException = null;
            try {
                proc.EndInvoke(ar);
            } catch (Exception e) {
                occurredException = e;
            }

            threadSwitcher.Invoke(new MethodInvoker(statusDialog.CloseDialog));
            threadSwitcher.Invoke(new AfterUpgradeDelegate(AfterUpgrade), occurredException);
        }

        private delegate void AfterUpgradeDelegate(Exception e);

        /// <summary>
        /// No exception means success and nothing more is shown. A cancel error only adds a note to
        /// the output window. Any other error is logged, written to the output window, which is
        /// brought to the front, and shown in a message box.
        /// </summary>
        private void AfterUpgrade(Exception occurredException) {
            if (occurredException == null) {
                // operation successfully completed
                return;
            }

            if (PriveLix.Utils.ExceptionMessageRetriever.IsCanceledError(occurredException)) {
                OutputWindow.Write(UpgradeWcMessages.OutputWindowCanceled());
                return;
            }

            Log.ReportException(occurredException);

            string message = ExceptionMessageRetriever.GetMessage(occurredException);
            OutputWindow.Write(UpgradeWcMessages.OutputWindowError(message));
            OutputWindow.Activate(true, ActivateWindow.AlwaysToFront);
            ShowErrorMessage(message);
        }

        private void ShowErrorMessage(String message) {
            MessageBox.Show(context.VisualStudio.GetMainWindow(), message,
                            "PriveLix", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private SimpleCredentials DoSimpleAuth(String realm, SimpleCredentials initialCreds) {
            return SimpleAuthDialog.AskSimpleCredentials(context.VisualStudio.GetMainWindow(), realm, initialCreds);
        }

        /// <summary>
        /// Called by the client during the upgrade; runs DoSimpleAuth through threadSwitcher and
        /// returns its result cast to SimpleCredentials.
        /// </summary>
        private SimpleCredentials OnSimpleAuth(String realm, SimpleCredentials initialCreds) {
            SimpleAuthCallback callback = DoSimpleAuth;
            return (SimpleCredentials) threadSwitcher.Invoke(callback, realm, initialCreds);
        }

        private bool ConfirmSSLServerTrust(String message) {
            return MessageBox.Show(context.VisualStudio.GetMainWindow(), message, "PriveLix",
                                   MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
                                   MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        /// <summary>
        /// Asks a Yes/No question that defaults to No, through threadSwitcher; No returns null, and
        /// Yes returns new credentials carrying initialCreds.Failures with false as the second
        /// argument.
        /// </summary>
        private SSLServerTrustCredentials OnAuthSSLServerTrust(String realm, SSLServerCertInfo certInfo,
                                                         SSLServerTrustCredentials initialCreds) {
            ShowWarningMessageBoxHandler callback = ConfirmSSLServerTrust;
            if (!(bool) threadSwitcher.Invoke(callback, PromptCredentials.SSLServerTrustQuestion(realm))) {
                return null;
            }
            return new SSLServerTrustCredentials(initialCreds.Failures, false);
        }

    }
}
