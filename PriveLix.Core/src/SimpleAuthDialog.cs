/*
 * A modal WinForms form collects a user name, a masked password and a save choice;
 * AskSimpleCredentials creates, fills, shows and disposes it in one call, and OnShown puts focus
 * on the password when a user name is already filled in.
 */
using System;
using System.Windows.Forms;
using ManagedSVN;

namespace PriveLix.Core
{
	/// <summary>
	/// Asks for a user name and password for a Subversion realm.
	/// </summary>
	class SimpleAuthDialog : Form
	{
		private Label lblRealm;
		private Label lblUserPrompt;
		private TextBox txtUser;
		private Label lblPasswordPrompt;
		private TextBox txtPassword;
		private CheckBox cbMaySave;
		private Button btnOK;
		private Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SimpleAuthDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Shows the dialog for the realm, with the user name of the initial credentials filled in.
		/// Cancel gives credentials that are not valid, which stops the request.
		/// </summary>
		public static SimpleCredentials AskSimpleCredentials(IWin32Window owner, string realm, SimpleCredentials initialCreds)
		{
			// Disposed on both outcomes, after the controls are read.
			using (SimpleAuthDialog dialog = new SimpleAuthDialog())
			{
				dialog.lblRealm.Text = realm;
				// A null credentials object or user name leaves the user box empty.
				if (initialCreds != null && initialCreds.User != null)
					dialog.txtUser.Text = initialCreds.User;

				if (dialog.ShowDialog(owner) != DialogResult.OK)
					return new SimpleCredentials();

				// Values are returned as typed, without trimming or checks for empty text.
				return new SimpleCredentials(dialog.txtUser.Text, dialog.txtPassword.Text, dialog.cbMaySave.Checked);
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Runs after base.OnShown, once the form is visible; an empty user box keeps the
			// default focus.
			if (txtUser.Text.Length > 0)
				txtPassword.Focus();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if (components != null) 
				{
					components.Dispose();
				}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblRealm = new System.Windows.Forms.Label();
			this.lblUserPrompt = new System.Windows.Forms.Label();
			this.txtUser = new System.Windows.Forms.TextBox();
			this.lblPasswordPrompt = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.cbMaySave = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblRealm
			// 
			this.lblRealm.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblRealm.AutoEllipsis = true;
			this.lblRealm.Location = new System.Drawing.Point(8, 8);
			this.lblRealm.Name = "lblRealm";
			this.lblRealm.Size = new System.Drawing.Size(328, 32);
			this.lblRealm.TabIndex = 0;
			// 
			// lblUserPrompt
			// 
			this.lblUserPrompt.Location = new System.Drawing.Point(8, 48);
			this.lblUserPrompt.Name = "lblUserPrompt";
			this.lblUserPrompt.Size = new System.Drawing.Size(80, 16);
			this.lblUserPrompt.TabIndex = 1;
			this.lblUserPrompt.Text = "&User name:";
			// 
			// txtUser
			// 
			this.txtUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtUser.Location = new System.Drawing.Point(96, 46);
			this.txtUser.Name = "txtUser";
			this.txtUser.Size = new System.Drawing.Size(240, 20);
			this.txtUser.TabIndex = 2;
			// 
			// lblPasswordPrompt
			// 
			this.lblPasswordPrompt.Location = new System.Drawing.Point(8, 76);
			this.lblPasswordPrompt.Name = "lblPasswordPrompt";
			this.lblPasswordPrompt.Size = new System.Drawing.Size(80, 16);
			this.lblPasswordPrompt.TabIndex = 3;
			this.lblPasswordPrompt.Text = "&Password:";
			// 
			// txtPassword
			// 
			this.txtPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtPassword.Location = new System.Drawing.Point(96, 74);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.Size = new System.Drawing.Size(240, 20);
			this.txtPassword.TabIndex = 4;
			this.txtPassword.UseSystemPasswordChar = true;
			// 
			// cbMaySave
			// 
			this.cbMaySave.Location = new System.Drawing.Point(96, 100);
			this.cbMaySave.Name = "cbMaySave";
			this.cbMaySave.Size = new System.Drawing.Size(240, 20);
			this.cbMaySave.TabIndex = 5;
			this.cbMaySave.Text = "&Save authentication";
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(176, 132);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 6;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(260, 132);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "Cancel";
			// 
			// SimpleAuthDialog
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(344, 164);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.cbMaySave);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.lblPasswordPrompt);
			this.Controls.Add(this.txtUser);
			this.Controls.Add(this.lblUserPrompt);
			this.Controls.Add(this.lblRealm);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SimpleAuthDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Authentication";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
