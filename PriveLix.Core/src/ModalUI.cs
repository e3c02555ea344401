/*
 * Shows a modal status dialog over the Visual Studio main window while work runs: the work
 * delegate starts only once the dialog has been shown, and the loop ends when StopMessageLoop
 * force-closes the dialog. Button clicks on the dialog are re-raised as FocusTortoiseClicked and
 * DismissClicked.
 */
using System;
using System.Windows.Forms;
using PriveLix.Utils;
using PriveLix.UI;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{

    public class ModalUI : IDisposable, IModalUI
    {
        private readonly IVisualStudio visualStudio;
        private readonly ILogger logger;
        private StatusForm statusForm;
        public delegate void StartWorkDelegate(IModalUI sender);
        private StartWorkDelegate startWork;
        private bool used;
        
        public ModalUI(IVisualStudio visualStudio, ILogger logger, StartWorkDelegate startWork)
        {
            this.startWork = startWork;
            this.visualStudio = visualStudio;
            this.logger = logger;
            this.statusForm = new StatusForm();
            this.statusForm.TortoiseSvnActivating += OnTortoiseSvnActivating;
            this.statusForm.DismissWaiting += OnDismissWaiting;
            this.statusForm.Shown += statusForm_Shown;
        }

        public ModalUI(IVisualStudio visualStudio, StartWorkDelegate startWork)
            : this(visualStudio, null, startWork)
        {
        }

        public event MethodInvoker FocusTortoiseClicked;
        public event MethodInvoker DismissClicked;

        private void RunMessageLoopShowDialogFinally()
        {
            visualStudio.EnableModeless(true);
        }

        /// <summary>
        /// Modeless windows in Visual Studio are disabled for the duration of ShowDialog and
        /// re-enabled in the finally path even when the dialog throws; any exception that escapes,
        /// including from that cleanup, is reported through Log rather than thrown to the caller.
        /// </summary>
        public void RunMessageLoop()
        {
            try
            {
                used = true;
                visualStudio.EnableModeless(false);
                Exception exception = null;
                try
                {
                    IWin32Window hwnd = visualStudio.GetMainWindow();
                    statusForm.ShowDialog(hwnd);
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
                finally
                {
                    SafeFinallyExecutor.Finally(new MethodInvoker(this.RunMessageLoopShowDialogFinally), exception);
                }
            }
            catch (Exception ex)
            {
                Log.ReportException(ex);
            }
        }

        /// <summary>
        /// Work starts from Shown, not before ShowDialog, so the dialog already exists when the
        /// work receives this instance and may stop the loop.
        /// </summary>
        private void statusForm_Shown(object sender, EventArgs e)
        {
            startWork(this);
        }

        public void StopMessageLoop()
        {
            if (this.statusForm != null)
            {
                this.statusForm.ForceClose();
            }
        }

        /// <summary>
        /// Unhooks the three form handlers before disposing the form; after this, StopMessageLoop
        /// does nothing.
        /// </summary>
        public void Dispose()
        {
            if (this.statusForm != null)
            {
                this.statusForm.Shown -= statusForm_Shown;
                this.statusForm.TortoiseSvnActivating -= OnTortoiseSvnActivating;
                this.statusForm.DismissWaiting -= OnDismissWaiting;
                this.statusForm.Dispose();
                this.statusForm = null;
            }
        }

        private void OnTortoiseSvnActivating(object sender, EventArgs e)
        {
            // With no subscribers the click is ignored.
            if (FocusTortoiseClicked != null)
            {
                FocusTortoiseClicked();
            }
        }

        private void OnDismissWaiting(object sender, EventArgs e)
        {
            if (DismissClicked != null)
            {
                DismissClicked();
            }
        }
    }
}
