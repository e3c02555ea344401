/*
 * Windows Forms dialog behind ISwitchDialog for choosing the URL to switch a working copy to. Each
 * user action (load, URL typed, browse, OK) raises an event that is invoked through SafeCallback
 * with ShowErrorMessageBox as its error handler. The controller answers through EnableOK,
 * SelectedURL, ShowChangedWCWarning and SelectURL, and ends the dialog with CloseDialog. Cancel
 * closes the dialog without the controller because its button carries DialogResult.Cancel; OK has
 * no DialogResult and does not close it.
 */
using System;
using System.Windows.Forms;
using PriveLix.UI;

namespace PriveLix.Core
{
	/// <summary>
	/// Asks for the URL the working copy is switched to. OK only raises OkButtonClicked; the
	/// controller closes the dialog when the switch is done.
	/// </summary>
	class SwitchDialog : Form, ISwitchDialog
	{
		private Label lblWcPathPrompt;
		private Label lblWcPath;
		private Label lblUrlPrompt;
		private TextBox txtUrl;
		private Button btnBrowse;
		private SystemIconBox picWarning;
		private Label lblWarning;
		private Button btnOK;
		private Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Raised from OnLoad after base loading, before the user can interact.
		/// </summary>
		public event MethodInvoker Loaded;
		public event MethodInvoker OkButtonClicked;
		public event MethodInvoker URLChanged;
		public event MethodInvoker BrowseClicked;

		public SwitchDialog()
		{
			InitializeComponent();
		}

		public IWin32Window Window
		{
			get { return this; }
		}

		public string SelectedURL
		{
			// Trimmed on read, so leading or trailing spaces typed by the user never reach the
			// controller.
			get { return txtUrl.Text.Trim(); }
			set { txtUrl.Text = value; }
		}

		public void SetWorkingCopyPath(string path)
		{
			lblWcPath.Text = path;
		}

		/// <summary>
		/// Icon and text are toggled together, so the warning never shows one without the other.
		/// </summary>
		public void ShowChangedWCWarning(bool show)
		{
			picWarning.Visible = show;
			lblWarning.Visible = show;
		}

		public void SelectURL()
		{
			txtUrl.Focus();
			txtUrl.SelectAll();
		}

		/// <summary>
		/// True only when the controller called CloseDialog(true); Cancel, Esc or the close box
		/// give false.
		/// </summary>
		public bool ShowModalDialog(IWin32Window owner)
		{
			return ShowDialog(owner) == DialogResult.OK;
		}

		public void CloseDialog(bool ok)
		{
			// Setting DialogResult on a modal form closes it, and that ends ShowModalDialog.
			DialogResult = ok ? DialogResult.OK : DialogResult.Cancel;
		}

		public void EnableOK(bool enable)
		{
			btnOK.Enabled = enable;
		}

		public void ShowErrorMessageBox(string message)
		{
			MessageBox.Show(this, message, "PriveLix", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Events with no subscribers are skipped. Errors are reported through a message box
			// owned by this dialog.
			if (Loaded != null)
				SafeCallback.Invoke(Loaded, ShowErrorMessageBox);
		}

		private void txtUrl_TextChanged(object sender, EventArgs e)
		{
			if (URLChanged != null)
				SafeCallback.Invoke(URLChanged, ShowErrorMessageBox);
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			if (BrowseClicked != null)
				SafeCallback.Invoke(BrowseClicked, ShowErrorMessageBox);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			if (OkButtonClicked != null)
				SafeCallback.Invoke(OkButtonClicked, ShowErrorMessageBox);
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
			this.lblWcPathPrompt = new System.Windows.Forms.Label();
			this.lblWcPath = new System.Windows.Forms.Label();
			this.lblUrlPrompt = new System.Windows.Forms.Label();
			this.txtUrl = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.picWarning = new PriveLix.UI.SystemIconBox();
			this.lblWarning = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblWcPathPrompt
			// 
			this.lblWcPathPrompt.Location = new System.Drawing.Point(8, 8);
			this.lblWcPathPrompt.Name = "lblWcPathPrompt";
			this.lblWcPathPrompt.Size = new System.Drawing.Size(416, 16);
			this.lblWcPathPrompt.TabIndex = 0;
			this.lblWcPathPrompt.Text = "Working copy:";
			// 
			// lblWcPath
			// 
			this.lblWcPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblWcPath.AutoEllipsis = true;
			this.lblWcPath.Location = new System.Drawing.Point(8, 24);
			this.lblWcPath.Name = "lblWcPath";
			this.lblWcPath.Size = new System.Drawing.Size(416, 16);
			this.lblWcPath.TabIndex = 1;
			// 
			// lblUrlPrompt
			// 
			this.lblUrlPrompt.Location = new System.Drawing.Point(8, 48);
			this.lblUrlPrompt.Name = "lblUrlPrompt";
			this.lblUrlPrompt.Size = new System.Drawing.Size(416, 16);
			this.lblUrlPrompt.TabIndex = 2;
			this.lblUrlPrompt.Text = "Switch to &URL:";
			// 
			// txtUrl
			// 
			this.txtUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtUrl.Location = new System.Drawing.Point(8, 64);
			this.txtUrl.Name = "txtUrl";
			this.txtUrl.Size = new System.Drawing.Size(384, 20);
			this.txtUrl.TabIndex = 3;
			this.txtUrl.TextChanged += new System.EventHandler(this.txtUrl_TextChanged);
			// 
			// btnBrowse
			// 
			this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBrowse.Location = new System.Drawing.Point(400, 63);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(24, 22);
			this.btnBrowse.TabIndex = 4;
			this.btnBrowse.Text = "...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// picWarning
			// 
			this.picWarning.Location = new System.Drawing.Point(8, 96);
			this.picWarning.Name = "picWarning";
			this.picWarning.Size = new System.Drawing.Size(16, 16);
			this.picWarning.SystemIcon = PriveLix.UI.SystemIconBox.SystemIcons.Warning;
			this.picWarning.TabIndex = 5;
			this.picWarning.TabStop = false;
			// 
			// lblWarning
			// 
			this.lblWarning.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblWarning.Location = new System.Drawing.Point(32, 96);
			this.lblWarning.Name = "lblWarning";
			this.lblWarning.Size = new System.Drawing.Size(392, 32);
			this.lblWarning.TabIndex = 6;
			this.lblWarning.Text = "The working copy has local changes. They are kept and merged into the switched working copy.";
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.Location = new System.Drawing.Point(264, 136);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 7;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(348, 136);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 8;
			this.btnCancel.Text = "Cancel";
			// 
			// SwitchDialog
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(432, 168);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblWarning);
			this.Controls.Add(this.picWarning);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.txtUrl);
			this.Controls.Add(this.lblUrlPrompt);
			this.Controls.Add(this.lblWcPath);
			this.Controls.Add(this.lblWcPathPrompt);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SwitchDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Switch Working Copy";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
