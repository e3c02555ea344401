/*
 * A fixed-size progress dialog with two status lines and a Cancel button, driven from outside
 * through IOperationStatusDialog. DialogLoaded fires from the form's Load event, SetProgress
 * updates the lines, and CloseDialog ends the dialog with OK. Any other close, such as Cancel or
 * Esc, first runs the CancelButtonClicked handler, and a false answer keeps the dialog open, so
 * that handler decides whether cancelling takes effect.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using PriveLix.UI;
using PriveLix.Utils;

namespace PriveLix.Core
{
    public class OperationStatusDialog : Form, IOperationStatusDialog
    {
        private XLabel lblStatus;
        private Button btnCancel;
        private XLabel lblSubStatus;
        private Container components;
        private MethodInvoker loaded;
        private DialogCancelButtonClickedDelegate cancelButtonClicked;

        public OperationStatusDialog()
        {
            InitializeComponent();
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public DialogResult ShowModalDialog(IWin32Window owner)
        {
            // Returns OK only after CloseDialog; otherwise the result of a close that the cancel
            // handler allowed, or that went ahead with no handler registered.
            return ShowDialog(owner);
        }

        public void CloseDialog()
        {
            // OK both closes the modal form and makes the Closing handler skip the cancel
            // callback.
            DialogResult = DialogResult.OK;
        }

        public void EnableCancelButton(Boolean enable)
        {
            btnCancel.Enabled = enable;
        }

        public event MethodInvoker DialogLoaded
        {
            add
            {
                // Lock-free add: combine into a snapshot and store only if the field still holds
                // it, retrying with the newer value CompareExchange returns otherwise; remove and
                // the CancelButtonClicked accessors follow the same loop.
                MethodInvoker handler = this.loaded;
                MethodInvoker knownHandler;
                do
                {
                    knownHandler = handler;
                    MethodInvoker newHandler = (MethodInvoker)Delegate.Combine(knownHandler, value);
                    handler = Interlocked.CompareExchange(ref this.loaded, newHandler, knownHandler);
                } while (handler != knownHandler);
            }
            remove
            {
                MethodInvoker handler = this.loaded;
                MethodInvoker knownHandler;
                do
                {
                    knownHandler = handler;
                    MethodInvoker newHandler = (MethodInvoker)Delegate.Remove(knownHandler, value);
                    handler = Interlocked.CompareExchange(ref this.loaded, newHandler, knownHandler);
                } while (handler != knownHandler);
            }
        }

        public event DialogCancelButtonClickedDelegate CancelButtonClicked
        {
            add
            {
                DialogCancelButtonClickedDelegate handler = this.cancelButtonClicked;
                DialogCancelButtonClickedDelegate knownHandler;
                do
                {
                    knownHandler = handler;
                    DialogCancelButtonClickedDelegate newHandler = (DialogCancelButtonClickedDelegate)Delegate.Combine(knownHandler, value);
                    handler = Interlocked.CompareExchange(ref this.cancelButtonClicked, newHandler, knownHandler);
                } while (handler != knownHandler);
            }
            remove
            {
                DialogCancelButtonClickedDelegate handler = this.cancelButtonClicked;
                DialogCancelButtonClickedDelegate knownHandler;
                do
                {
                    knownHandler = handler;
                    DialogCancelButtonClickedDelegate newHandler = (DialogCancelButtonClickedDelegate)Delegate.Remove(knownHandler, value);
                    handler = Interlocked.CompareExchange(ref this.cancelButtonClicked, newHandler, knownHandler);
                } while (handler != knownHandler);
            }
        }

        public void SetTitle(String title)
        {
            this.Text = title;
        }

        public void ShowErrorMessageBox(String message)
        {
            MessageBox.Show(this, message, "PriveLix", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void SetProgress(int lineNumber, string lineText)
        {
            switch (lineNumber)
            {
                case 0:
                    lblStatus.Text = lineText;
                    break;
                case 1:
                    lblSubStatus.Text = lineText;
                    break;
            }
        }

        /// <summary>
        /// Both labels trim long text with a path ellipsis and show ampersands literally; the
        /// Cancel button is the form's CancelButton, so Esc also starts the cancel path.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblStatus = new XLabel();
            this.btnCancel = new Button();
            this.lblSubStatus = new XLabel();
            this.SuspendLayout();
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblStatus.Location = new Point(12, 8);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new Size(370, 17);
            this.lblStatus.TabIndex = 0;
            this.lblStatus.Text = "<status text>";
            this.lblStatus.TextTrimming = StringTrimming.EllipsisPath;
            this.lblStatus.UseMnemonic = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(307, 57);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.TabStop = false;
            this.btnCancel.Text = "Cancel";
            // 
            // lblSubStatus
            // 
            this.lblSubStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblSubStatus.Location = new Point(12, 25);
            this.lblSubStatus.Name = "lblSubStatus";
            this.lblSubStatus.Size = new Size(370, 16);
            this.lblSubStatus.TabIndex = 1;
            this.lblSubStatus.Text = "<status text>";
            this.lblSubStatus.TextTrimming = StringTrimming.EllipsisPath;
            this.lblSubStatus.UseMnemonic = false;
            // 
            // OperationStatusDialog
            // 
            this.AutoScaleBaseSize = new Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(394, 92);
            this.Controls.Add(this.lblSubStatus);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OperationStatusDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "<Title>";
            this.Load += new EventHandler(this.UpdateDialog_Load);
            this.Closing += new CancelEventHandler(this.OperationStatusDialog_Closing);
            this.ResumeLayout(false);
        }

        private void UpdateDialog_Load(object sender, EventArgs e)
        {
            // Raised from Load, before the form first appears.
            if (loaded != null)
                loaded();
        }

        private void OperationStatusDialog_Closing(object sender, CancelEventArgs e)
        {
            // Closes with OK pass straight through, as does any close with no handler; otherwise
            // the handler runs through SafeCallback.Invoke with ShowErrorMessageBox as the second
            // argument, and a false result cancels the close so the dialog stays up.
            if (DialogResult != DialogResult.OK && this.cancelButtonClicked != null)
                e.Cancel = !SafeCallback.Invoke(new BooleanMethodInvoker(this.cancelButtonClicked), ShowErrorMessageBox);
        }
    }
}
