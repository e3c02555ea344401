/*
 * Implements a modal Windows Forms dialog behind IAddSolutionDialog, so a controller can drive it
 * without touching its controls. The form mostly holds input: OK, the repository-browser link and
 * the working copy browse button only raise events. The subscriber then validates and reports back
 * through SetError, the message boxes and ShowProgressAnimation, and finishes with CloseDialog.
 * While the subscriber works it can call EnableControls(false), which also blocks closing the form
 * until the controls are enabled again. Only the new-repository folder browse is handled entirely
 * inside the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.IO;

using PriveLix.Utils;
using ManagedSVN;

using Debug=System.Diagnostics.Debug;


namespace PriveLix.Core
{
	/// <summary>
	/// Lets a caller drive the dialog through properties, events and feedback calls only; the
	/// IWin32Window base allows it to be passed as the owner of other windows.
	/// </summary>
	public interface IAddSolutionDialog : IWin32Window
	{
		string WcRoot { get; set; }
		string NewRepositoryLocation { get; set; }
		bool CreateNewRepo { get; set; }
		string ExistingRepositoryURL { get; set; }		
		
		event MethodInvoker OkButtonClicked;
		event MethodInvoker RepoBrowserClicked;
		event MethodInvoker WcRootBrowseClicked;
		
		DialogResult ShowModalDialog(IWin32Window owner);
		void CloseDialog();

		void SetRepositoryUrlList(string[] urls);

		void ClearErrors();
		void SetError(AddSolutionDialogField field, string message);

		void ShowProgressAnimation(bool show);

		void EnableControls(bool enable);
		void ShowErrorMessageBox(string message);
		bool ShowWarningMessageBox(string message);

		SimpleCredentials DoSimpleAuth(string realm, SimpleCredentials initialCreds);
	}

	/// <summary>
	/// Selects which input control SetError targets.
	/// </summary>
	public enum AddSolutionDialogField
	{
		NewRepositoryLocation,
		ExistingRepositoryUrl,
		WorkingCopyRoot
	}

	public class AddSolutionDialog : System.Windows.Forms.Form, IAddSolutionDialog
	{
		private System.Windows.Forms.Panel panOkCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Panel panBrowseRepo;
		private System.Windows.Forms.GroupBox grbNewRepository;
		private System.Windows.Forms.Label lblNewRepoLocationPrompt;
		private System.Windows.Forms.Button btnNewRepoBrowse;
		private System.Windows.Forms.TextBox txtNewRepoLocation;
		private System.Windows.Forms.Label lblNewRepoUrlPrompt;
		private System.Windows.Forms.RadioButton rbAddToExistingRepo;
		private System.Windows.Forms.GroupBox grbExistingRepository;
		private System.Windows.Forms.Panel panel2;		
		private System.Windows.Forms.TextBox txtWcRoot;
		private System.Windows.Forms.Panel panBrowse;
		private System.Windows.Forms.Label lblWcRootPrompt;
		private System.Windows.Forms.Button btnWcRootBrowse;
		private System.Windows.Forms.ComboBox cmbExistingRepoUrl;
		private System.Windows.Forms.PictureBox picProgressAnimation;
		private System.Windows.Forms.LinkLabel linkRepoBrowser;
		private System.Windows.Forms.RadioButton rbAddToNewRepo;
		private IContainer components = null;
		private bool controlsEnabled = true;

		public AddSolutionDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Brings the group boxes in line with the designer default, where the new-repository
			// option is checked.
			UpdateControls();
		}
		
		public string WcRoot
		{
			set { txtWcRoot.Text = value; }
			get { return txtWcRoot.Text; }
		}

		public string NewRepositoryLocation
		{
			set { txtNewRepoLocation.Text = value; }
			get { return txtNewRepoLocation.Text; }
		}
		
		public bool CreateNewRepo
		{
			set
			{
				// Both radio buttons are set explicitly, and UpdateControls is called directly
				// because CheckedChanged does not fire when the value is unchanged.
				rbAddToNewRepo.Checked = value;
				rbAddToExistingRepo.Checked = ! value;

				UpdateControls();
			}

			get { return rbAddToNewRepo.Checked; }
		}

		public string ExistingRepositoryURL
		{
			set { cmbExistingRepoUrl.Text = value; }

			get
			{
				string url = cmbExistingRepoUrl.Text;

				// Input that is not already a URL, such as a typed local folder, goes through
				// URL.MakeLocalURL, so callers get a URL form either way.
				return URL.IsURL(url) ? url : URL.MakeLocalURL(url);
			}
		}

		private void UpdateControls()
		{
			// Only the group box for the chosen option is enabled; the working copy root panel
			// stays enabled either way.
			grbNewRepository.Enabled = rbAddToNewRepo.Checked;
			grbExistingRepository.Enabled = rbAddToExistingRepo.Checked;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AddSolutionDialog));
			this.panOkCancel = new System.Windows.Forms.Panel();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.panBrowseRepo = new System.Windows.Forms.Panel();
			this.grbNewRepository = new System.Windows.Forms.GroupBox();
			this.lblNewRepoLocationPrompt = new System.Windows.Forms.Label();
			this.btnNewRepoBrowse = new System.Windows.Forms.Button();
			this.txtNewRepoLocation = new System.Windows.Forms.TextBox();
			this.lblNewRepoUrlPrompt = new System.Windows.Forms.Label();
			this.rbAddToExistingRepo = new System.Windows.Forms.RadioButton();
			this.grbExistingRepository = new System.Windows.Forms.GroupBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.txtWcRoot = new System.Windows.Forms.TextBox();
			this.panBrowse = new System.Windows.Forms.Panel();
			this.btnWcRootBrowse = new System.Windows.Forms.Button();
			this.lblWcRootPrompt = new System.Windows.Forms.Label();
			this.cmbExistingRepoUrl = new System.Windows.Forms.ComboBox();
			this.picProgressAnimation = new System.Windows.Forms.PictureBox();
			this.linkRepoBrowser = new System.Windows.Forms.LinkLabel();
			this.rbAddToNewRepo = new System.Windows.Forms.RadioButton();
			this.panOkCancel.SuspendLayout();
			this.grbNewRepository.SuspendLayout();
			this.panBrowseRepo.SuspendLayout();
			this.grbExistingRepository.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panBrowse.SuspendLayout();
			this.SuspendLayout();
			// 
			// panOkCancel
			// 
			this.panOkCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.panOkCancel.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.btnCancel,
																					  this.btnOK});
			this.panOkCancel.Location = new System.Drawing.Point(196, 292);
			this.panOkCancel.Name = "panOkCancel";
			this.panOkCancel.Size = new System.Drawing.Size(176, 32);
			this.panOkCancel.TabIndex = 5;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(93, 5);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(4, 5);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// panBrowseRepo
			// 
			this.panBrowseRepo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.panBrowseRepo.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.btnNewRepoBrowse});
			this.panBrowseRepo.Location = new System.Drawing.Point(320, 34);
			this.panBrowseRepo.Name = "panBrowseRepo";
			this.panBrowseRepo.Size = new System.Drawing.Size(40, 32);
			this.panBrowseRepo.TabIndex = 2;
			// 
			// grbNewRepository
			// 
			this.grbNewRepository.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grbNewRepository.Controls.AddRange(new System.Windows.Forms.Control[] {
																						   this.panBrowseRepo,
																						   this.lblNewRepoLocationPrompt,
																						   this.txtNewRepoLocation});
			this.grbNewRepository.Location = new System.Drawing.Point(12, 12);
			this.grbNewRepository.Name = "grbNewRepository";
			this.grbNewRepository.Size = new System.Drawing.Size(368, 72);
			this.grbNewRepository.TabIndex = 1;
			this.grbNewRepository.TabStop = false;
			// 
			// lblNewRepoLocationPrompt
			// 
			this.lblNewRepoLocationPrompt.Location = new System.Drawing.Point(12, 24);
			this.lblNewRepoLocationPrompt.Name = "lblNewRepoLocationPrompt";
			this.lblNewRepoLocationPrompt.Size = new System.Drawing.Size(192, 14);
			this.lblNewRepoLocationPrompt.TabIndex = 0;
			this.lblNewRepoLocationPrompt.Text = "New repository &location:";
			// 
			// btnNewRepoBrowse
			// 
			this.btnNewRepoBrowse.Location = new System.Drawing.Point(5, 4);
			this.btnNewRepoBrowse.Name = "btnNewRepoBrowse";
			this.btnNewRepoBrowse.Size = new System.Drawing.Size(30, 24);
			this.btnNewRepoBrowse.TabIndex = 0;
			this.btnNewRepoBrowse.Text = "...";
			this.btnNewRepoBrowse.Click += new System.EventHandler(this.btnBrowseRepo_Click);
			// 
			// txtNewRepoLocation
			// 
			this.txtNewRepoLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtNewRepoLocation.Location = new System.Drawing.Point(12, 40);
			this.txtNewRepoLocation.Name = "txtNewRepoLocation";
			this.txtNewRepoLocation.Size = new System.Drawing.Size(304, 20);
			this.txtNewRepoLocation.TabIndex = 1;
			this.txtNewRepoLocation.Text = "";
			// 
			// rbAddToNewRepo
			// 
			this.rbAddToNewRepo.Checked = true;
			this.rbAddToNewRepo.Location = new System.Drawing.Point(24, 12);
			this.rbAddToNewRepo.Name = "rbAddToNewRepo";
			this.rbAddToNewRepo.Size = new System.Drawing.Size(140, 16);
			this.rbAddToNewRepo.TabIndex = 0;
			this.rbAddToNewRepo.TabStop = true;
			this.rbAddToNewRepo.Text = "Add to &New Repository";
			this.rbAddToNewRepo.CheckedChanged += new System.EventHandler(this.rbAddToNewRepo_CheckedChanged);
			// 
			// grbExistingRepository
			// 
			this.grbExistingRepository.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grbExistingRepository.Controls.AddRange(new System.Windows.Forms.Control[] {
																							   this.linkRepoBrowser,
																							   this.cmbExistingRepoUrl,
																							   this.lblNewRepoUrlPrompt});
			this.grbExistingRepository.Location = new System.Drawing.Point(12, 100);
			this.grbExistingRepository.Name = "grbExistingRepository";
			this.grbExistingRepository.Size = new System.Drawing.Size(368, 92);
			this.grbExistingRepository.TabIndex = 3;
			this.grbExistingRepository.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panel2.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.txtWcRoot,
																				 this.panBrowse,
																				 this.lblWcRootPrompt});
			this.panel2.Location = new System.Drawing.Point(12, 216);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(368, 56);
			this.panel2.TabIndex = 4;
			// 
			// txtWcRoot
			// 
			this.txtWcRoot.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtWcRoot.Location = new System.Drawing.Point(12, 24);
			this.txtWcRoot.Name = "txtWcRoot";
			this.txtWcRoot.ReadOnly = true;
			this.txtWcRoot.Size = new System.Drawing.Size(304, 20);
			this.txtWcRoot.TabIndex = 1;
			this.txtWcRoot.Text = "";
			// 
			// panBrowse
			// 
			this.panBrowse.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.panBrowse.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.btnWcRootBrowse});
			this.panBrowse.Location = new System.Drawing.Point(320, 18);
			this.panBrowse.Name = "panBrowse";
			this.panBrowse.Size = new System.Drawing.Size(40, 32);
			this.panBrowse.TabIndex = 2;
			// 
			// btnWcRootBrowse
			// 
			this.btnWcRootBrowse.Location = new System.Drawing.Point(5, 4);
			this.btnWcRootBrowse.Name = "btnWcRootBrowse";
			this.btnWcRootBrowse.Size = new System.Drawing.Size(30, 24);
			this.btnWcRootBrowse.TabIndex = 0;
			this.btnWcRootBrowse.Tag = "";
			this.btnWcRootBrowse.Text = "...";
			this.btnWcRootBrowse.Click += new System.EventHandler(this.btnWcRootBrowse_Click);
			// 
			// lblWcRootPrompt
			// 
			this.lblWcRootPrompt.Location = new System.Drawing.Point(12, 8);
			this.lblWcRootPrompt.Name = "lblWcRootPrompt";
			this.lblWcRootPrompt.Size = new System.Drawing.Size(208, 16);
			this.lblWcRootPrompt.TabIndex = 0;
			this.lblWcRootPrompt.Text = "Working copy root &folder:";
			// 
			// cmbExistingRepoUrl
			// 
			this.cmbExistingRepoUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbExistingRepoUrl.Location = new System.Drawing.Point(12, 40);
			this.cmbExistingRepoUrl.Name = "cmbExistingRepoUrl";
			this.cmbExistingRepoUrl.Size = new System.Drawing.Size(344, 21);
			this.cmbExistingRepoUrl.TabIndex = 1;
			// 
			// picProgressAnimation
			// 
			this.picProgressAnimation.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.picProgressAnimation.Image = ((System.Drawing.Image)(resources.GetObject("picProgressAnimation.Image")));
			this.picProgressAnimation.Location = new System.Drawing.Point(24, 292);
			this.picProgressAnimation.Name = "picProgressAnimation";
			this.picProgressAnimation.Size = new System.Drawing.Size(32, 32);
			this.picProgressAnimation.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picProgressAnimation.TabIndex = 6;
			this.picProgressAnimation.TabStop = false;
			this.picProgressAnimation.Visible = false;
			// 
			// linkRepoBrowser
			// 
			this.linkRepoBrowser.Location = new System.Drawing.Point(12, 68);
			this.linkRepoBrowser.Name = "linkRepoBrowser";
			this.linkRepoBrowser.Size = new System.Drawing.Size(160, 16);
			this.linkRepoBrowser.TabIndex = 3;
			this.linkRepoBrowser.TabStop = true;
			this.linkRepoBrowser.Text = "Start repository browser...";
			this.linkRepoBrowser.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkRepoBrowser_LinkClicked);
			// 
			// rbAddToExistingRepo
			// 
			this.rbAddToExistingRepo.Location = new System.Drawing.Point(24, 100);
			this.rbAddToExistingRepo.Name = "rbAddToExistingRepo";
			this.rbAddToExistingRepo.Size = new System.Drawing.Size(160, 16);
			this.rbAddToExistingRepo.TabIndex = 2;
			this.rbAddToExistingRepo.Text = "Add to &Existing Repository";
			this.rbAddToExistingRepo.CheckedChanged += new System.EventHandler(this.rbAddToExistingRepo_CheckedChanged);
			// 
			// lblNewRepoUrlPrompt
			// 
			this.lblNewRepoUrlPrompt.Location = new System.Drawing.Point(12, 24);
			this.lblNewRepoUrlPrompt.Name = "lblNewRepoUrlPrompt";
			this.lblNewRepoUrlPrompt.Size = new System.Drawing.Size(192, 14);
			this.lblNewRepoUrlPrompt.TabIndex = 0;
			this.lblNewRepoUrlPrompt.Text = "Repository &URL:";
			// 
			// AddSolutionDialog
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(390, 331);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.picProgressAnimation,
																		  this.panel2,
																		  this.rbAddToExistingRepo,
																		  this.rbAddToNewRepo,
																		  this.grbExistingRepository,
																		  this.panOkCancel,
																		  this.grbNewRepository});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddSolutionDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Solution to Subversion";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.AddSolutionDialog_Closing);
			this.panOkCancel.ResumeLayout(false);
			this.grbNewRepository.ResumeLayout(false);
			this.panBrowseRepo.ResumeLayout(false);
			this.grbExistingRepository.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panBrowse.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void btnWcRootBrowse_Click(object sender, System.EventArgs e)
		{
			// Events are raised only when something has subscribed; otherwise the click does
			// nothing.
			if (WcRootBrowseClicked != null)
				WcRootBrowseClicked();
		}

		private void btnBrowseRepo_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.ShowNewFolderButton = true;
			dlg.Description = 
				"Please select folder where new Subversion repository will be created. " +
				"This directory should be empty.";

			// Starts the browser at the deepest existing folder of the typed location, so a path
			// that does not exist yet still opens nearby.
			string path = GetLongestExistingPath(NewRepositoryLocation);
			dlg.SelectedPath = path;

			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				this.NewRepositoryLocation = dlg.SelectedPath;
			} 
			dlg.Dispose();
		}

		/// <summary>
		/// Returns the trimmed path if it exists, otherwise the first existing directory among
		/// successive FileUtils.GetParentName results. Blank input, no existing ancestor or any
		/// SystemException gives an empty string; a null argument throws NullReferenceException at
		/// Trim, which is caught the same way.
		/// </summary>
		public static string GetLongestExistingPath(string path) 
		{
			try
			{
				path = path.Trim();			
				if (path == string.Empty)
					return path;			
			
				while(path != null && !Directory.Exists(path))
					path = FileUtils.GetParentName(path);
				
				if (path == null)
					return string.Empty;
				else
					return path;
			}
			catch(System.SystemException) 
			{
				return string.Empty;
			}
		}

		public event System.Windows.Forms.MethodInvoker OkButtonClicked;
		public event System.Windows.Forms.MethodInvoker RepoBrowserClicked;
		public event System.Windows.Forms.MethodInvoker WcRootBrowseClicked;


		public DialogResult ShowModalDialog(IWin32Window owner)
		{
			return ShowDialog(owner);
		}

		public void CloseDialog()
		{
			// Setting DialogResult on a form shown with ShowDialog closes it, and ShowModalDialog
			// then returns OK; the Closing handler still cancels this while controls are disabled.
			DialogResult = DialogResult.OK;
		}

		public void ClearErrors()
		{
		}

		public void SetError(AddSolutionDialogField field, string message)
		{
			if (field == AddSolutionDialogField.NewRepositoryLocation)
				SetError(txtNewRepoLocation, message);

			if (field == AddSolutionDialogField.ExistingRepositoryUrl)
				SetError(cmbExistingRepoUrl, message);

			if (field == AddSolutionDialogField.WorkingCopyRoot)
				SetError(txtWcRoot, message);
		}

		private void SetError(Control control, string message)
		{
			control.Focus();
		}

		public void ShowProgressAnimation(bool show)
		{
			picProgressAnimation.Visible = show;
		}

		private void rbAddToNewRepo_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		private void rbAddToExistingRepo_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		/// <summary>
		/// Replaces the dropdown items and prefills the text with the first URL; an empty array
		/// leaves the current text unchanged.
		/// </summary>
		public void SetRepositoryUrlList(string[] urls)
		{
			cmbExistingRepoUrl.Items.Clear();
			cmbExistingRepoUrl.Items.AddRange(urls);

			if (urls.Length > 0)
			{
				cmbExistingRepoUrl.Text = urls[0];
				cmbExistingRepoUrl.SelectedItem = 0;
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if (OkButtonClicked != null)
				OkButtonClicked();
		}

		public void ShowErrorMessageBox(string message)
		{
			MessageBox.Show(this, message, "PriveLix", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public bool ShowWarningMessageBox(string message)
		{
			DialogResult dialogResult;
			dialogResult = MessageBox.Show(this, message, "PriveLix",
				MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
			// True only when the user answers Yes.
			return dialogResult == DialogResult.Yes;
		}

		private void linkRepoBrowser_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			if (RepoBrowserClicked != null)
				RepoBrowserClicked();
		}

		public void EnableControls(bool enable)
		{
            controlsEnabled = enable;

			// Enables or disables every top-level control. The progress animation is then kept
			// enabled regardless of the argument.
			foreach (Control control in Controls)
				control.Enabled = enable;

			picProgressAnimation.Enabled = true;
			// The loop has just enabled both group boxes, so UpdateControls disables the
			// unselected one again.
			if (enable)
				UpdateControls();
		}

		public SimpleCredentials DoSimpleAuth(string realm, SimpleCredentials initialCreds)
		{
			// Shows the login prompt owned by this dialog and passes back whatever
			// AskSimpleCredentials returns.
			return SimpleAuthDialog.AskSimpleCredentials(this, realm, initialCreds);
		}

        private void AddSolutionDialog_Closing(object sender, CancelEventArgs e)
        {
            // Cancels any close attempt while EnableControls(false) is in effect, so the form
            // cannot disappear mid-operation.
            if (!controlsEnabled)
                e.Cancel = true;
        }
	}
}
