/*
 * Shows a fixed-size message and two buttons while an operation runs. Each button's Click handler
 * forwards to a public event with this control as sender and null event args. All real action is
 * left to whichever host subscribed, so a button with no subscriber does nothing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PriveLix.UI
{
	/// <summary>
	/// ModalCommandRunningControl lets the user switch to TortoiseSVN
	/// or dismiss waiting while a command is running.
	/// </summary>
	public class ModalCommandRunningControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Button btnDismiss;
		private System.Windows.Forms.Button btnSwitchTSVN;
		private System.Windows.Forms.Label lblMessage;

        /// <summary>
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Raised when user requests to switch to TSVN.
        /// </summary>
        public event EventHandler TortoiseSvnActivating;

        /// <summary>
        /// Raised when user dismisses waiting.
        /// </summary>
        public event EventHandler DismissWaiting;
		
		#region Construction

		public ModalCommandRunningControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // Makes btnSwitchTSVN the focused button once the control is shown, so keyboard input
            // reaches it first.
            ActiveControl = this.btnSwitchTSVN;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on explicit disposal, not during finalization.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}

            base.Dispose(disposing);
		}

        #endregion

        #region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
            this.btnDismiss = new System.Windows.Forms.Button();
            this.btnSwitchTSVN = new System.Windows.Forms.Button();
            this.lblMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnSwitchTSVN
            // 
            this.btnSwitchTSVN.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnSwitchTSVN.Location = new System.Drawing.Point(8, 72);
            this.btnSwitchTSVN.Name = "btnSwitchTSVN";
            this.btnSwitchTSVN.Size = new System.Drawing.Size(152, 24);
            this.btnSwitchTSVN.TabIndex = 1;
            this.btnSwitchTSVN.Text = "&Switch to TortoiseSVN";
            this.btnSwitchTSVN.Click += new System.EventHandler(this.btnSwitchTSVN_Click);
            // 
            // btnDismiss
            // 
            this.btnDismiss.Location = new System.Drawing.Point(176, 72);
            this.btnDismiss.Name = "btnDismiss";
            this.btnDismiss.Size = new System.Drawing.Size(152, 24);
            this.btnDismiss.TabIndex = 2;
            this.btnDismiss.Text = "&Dismiss Waiting";
            this.btnDismiss.Click += new System.EventHandler(this.btnDismiss_Click);
            // 
            // lblMessage
            // 
            this.lblMessage.BackColor = System.Drawing.Color.Transparent;
            this.lblMessage.Location = new System.Drawing.Point(8, 8);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(328, 56);
            this.lblMessage.TabIndex = 3;
            this.lblMessage.Text = "PriveLix is performing Subversion operation on your working copy. Visual Studio" +
                " is locked to avoid inconsistent state of project and solution files. Please swi" +
                "tch to TortoiseSVN window and wait until current operation finishes.";
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ModalCommandRunningControl
            // 
            this.Controls.Add(this.btnSwitchTSVN);
            this.Controls.Add(this.btnDismiss);
            this.Controls.Add(this.lblMessage);
            this.Name = "ModalCommandRunningControl";
            this.Size = new System.Drawing.Size(336, 104);
            this.ResumeLayout(false);

        }
        #endregion

        private void btnSwitchTSVN_Click(object sender, System.EventArgs e)
        {
            if (TortoiseSvnActivating != null)
            {
                // Passes null rather than EventArgs.Empty, so handlers must not dereference the
                // args.
                TortoiseSvnActivating(this, null);
            }
        }

        private void btnDismiss_Click(object sender, System.EventArgs e)
        {
            if (DismissWaiting != null)
            {
                // Follows the same null-args convention as the switch handler.
                DismissWaiting(this, null);
            }
        }
	}
}
