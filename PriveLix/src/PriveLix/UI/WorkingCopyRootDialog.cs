/*
 * Lets the user choose how the working copy root of the solution is found: automatically, or as a
 * folder given relative to the solution directory, typed in or picked with Browse. The caller sets
 * SolutionDirectory, AutomaticMode and WcRootPath, shows the dialog modally and handles
 * OkButtonClicked to verify the choice. It then calls CloseDialog, or reports problems through
 * SetError and the message boxes. As in OptionsDialog, OK sets no DialogResult.
 */
using System;
using System.Windows.Forms;

namespace PriveLix.UI
{
	public class WorkingCopyRootDialog : Form
	{
		public enum DialogField
		{
			WcPath,
		}

		private RadioButton rbAutomatic;
		private RadioButton rbManual;
		private Label lblSolutionDir;
		private TextBox tbWcPath;
		private Button btnBrowse;
		private Button btnOk;
		private Button btnCancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public event MethodInvoker OkButtonClicked;

		public WorkingCopyRootDialog()
		{
			InitializeComponent();
			UpdateControls();
		}

		/// <summary>
		/// The folder that WcRootPath is relative to; Browse opens at the path resolved against it.
		/// </summary>
		public string SolutionDirectory { get; set; }

		public bool AutomaticMode
		{
			get { return rbAutomatic.Checked; }
			set
			{
				rbAutomatic.Checked = value;
				rbManual.Checked = !value;
			}
		}

		public string WcRootPath
		{
			get { return tbWcPath.Text; }
			set { tbWcPath.Text = value; }
		}

		public void CloseDialog()
		{
			DialogResult = DialogResult.OK;
		}

		public void ClearErrors()
		{
		}

		/// <summary>
		/// Fields other than WcPath are ignored.
		/// </summary>
		public void SetError(DialogField field, string message)
		{
			switch (field)
			{
				case DialogField.WcPath:
					tbWcPath.Focus();
					break;
			}
		}

		public bool ShowYesNoMessageBox(string message)
		{
			return MessageBox.Show(this, message, "PriveLix", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
		}

		public void ShowErrorMessageBox(string message)
		{
			MessageBox.Show(this, message, "PriveLix", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.rbAutomatic = new System.Windows.Forms.RadioButton();
			this.rbManual = new System.Windows.Forms.RadioButton();
			this.lblSolutionDir = new System.Windows.Forms.Label();
			this.tbWcPath = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// rbAutomatic
			// 
			this.rbAutomatic.Checked = true;
			this.rbAutomatic.Location = new System.Drawing.Point(8, 8);
			this.rbAutomatic.Name = "rbAutomatic";
			this.rbAutomatic.Size = new System.Drawing.Size(368, 20);
			this.rbAutomatic.TabIndex = 0;
			this.rbAutomatic.TabStop = true;
			this.rbAutomatic.Text = "&Detect working copy root automatically";
			this.rbAutomatic.CheckedChanged += new System.EventHandler(this.OnModeChanged);
			// 
			// rbManual
			// 
			this.rbManual.Location = new System.Drawing.Point(8, 32);
			this.rbManual.Name = "rbManual";
			this.rbManual.Size = new System.Drawing.Size(368, 20);
			this.rbManual.TabIndex = 1;
			this.rbManual.Text = "&Use this working copy root folder:";
			this.rbManual.CheckedChanged += new System.EventHandler(this.OnModeChanged);
			// 
			// lblSolutionDir
			// 
			this.lblSolutionDir.Location = new System.Drawing.Point(24, 59);
			this.lblSolutionDir.Name = "lblSolutionDir";
			this.lblSolutionDir.Size = new System.Drawing.Size(88, 16);
			this.lblSolutionDir.TabIndex = 2;
			this.lblSolutionDir.Text = "$(SolutionDir)\\";
			// 
			// tbWcPath
			// 
			this.tbWcPath.Location = new System.Drawing.Point(112, 56);
			this.tbWcPath.Name = "tbWcPath";
			this.tbWcPath.Size = new System.Drawing.Size(184, 20);
			this.tbWcPath.TabIndex = 3;
			this.tbWcPath.Text = "";
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(304, 55);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(72, 23);
			this.btnBrowse.TabIndex = 4;
			this.btnBrowse.Text = "&Browse...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(208, 96);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(80, 23);
			this.btnOk.TabIndex = 5;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(296, 96);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Cancel";
			// 
			// WorkingCopyRootDialog
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(386, 128);
			this.Controls.Add(this.rbAutomatic);
			this.Controls.Add(this.rbManual);
			this.Controls.Add(this.lblSolutionDir);
			this.Controls.Add(this.tbWcPath);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WorkingCopyRootDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Working Copy Root";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The path and Browse are only in use when the root is given by hand.
		/// </summary>
		private void UpdateControls()
		{
			tbWcPath.Enabled = rbManual.Checked;
			btnBrowse.Enabled = rbManual.Checked;
		}

		private void OnModeChanged(object sender, EventArgs e)
		{
			UpdateControls();
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			string wcRootPath = WcRootPath;
			if (WcRootFolderBrowser.Browse(SolutionDirectory, ref wcRootPath, this))
			{
				WcRootPath = wcRootPath;
			}
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			if (OkButtonClicked != null) OkButtonClicked();
		}
	}
}
