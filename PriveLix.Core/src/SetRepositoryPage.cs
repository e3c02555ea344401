/*
 * Wizard page control where two radio buttons choose between creating a repository in a local
 * folder and adding to an existing one by URL. UpdateControls enables only the group box for the
 * checked choice. It runs on each CheckedChanged, when CreateNewRepo is set and when the progress
 * display ends. The host reads the three informational properties and fills the URL combo with
 * SetRepositoryUrlList. It also handles RepoBrowserClicked and brackets its own URL check with
 * ShowRepoUrlVerificationProgress(true) and then (false).
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PriveLix.Core
{
	public class SetRepositoryPage : PriveLix.Core.BasePage, IWizardPage
	{
        #region Interface Implementation
        #region IWizardPage

        public string PageCaption { get { return "Subversion Repository"; } }
        public string PageDescription { get { return "Select destination repository."; } }
        public string NextButtonCaption { get { return "&Next >"; } }
        #endregion
        #endregion

        #region Embedded Types

        #endregion

        #region Datamembers

        private System.Windows.Forms.Panel panAllControls;
		private System.Windows.Forms.RadioButton rbAddToNewRepo;
		private System.Windows.Forms.GroupBox grbExistingRepository;
		private System.Windows.Forms.LinkLabel linkRepoBrowser;
		private System.Windows.Forms.ComboBox cmbExistingRepoUrl;
		private System.Windows.Forms.Label lblNewRepoUrlPrompt;
		private System.Windows.Forms.RadioButton rbAddToExistingRepo;
		private System.Windows.Forms.GroupBox grbNewRepository;
		private System.Windows.Forms.Panel panBrowseRepo;
		private System.Windows.Forms.Button btnNewRepoBrowse;
		private System.Windows.Forms.Label lblNewRepoLocationPrompt;
		private System.Windows.Forms.TextBox txtNewRepoLocation;


		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Required designer variable.
		/// </summary>

        private System.Windows.Forms.Panel panProgress;
        private System.Windows.Forms.PictureBox picRepoUrlVerification;
        private System.Windows.Forms.Label lblRepoUrlVerification;
        #endregion

        #region Informational Properties

        public string NewRepositoryLocation
        {
            get { return this.txtNewRepoLocation.Text; }
            set { this.txtNewRepoLocation.Text = value; }
        }
        /// <summary>
        /// Both buttons are set explicitly and UpdateControls is called directly, because assigning
        /// a Checked value that is already current raises no CheckedChanged, so the group boxes
        /// would otherwise not be refreshed.
        /// </summary>
        public bool CreateNewRepo
        {
            get { return this.rbAddToNewRepo.Checked; }
            set
            {
                this.rbAddToNewRepo.Checked = value;
                this.rbAddToExistingRepo.Checked = !value;

                UpdateControls();
            }
        }
        public string ExistingRepositoryURL
        {
            get { return this.cmbExistingRepoUrl.Text; }
            set { this.cmbExistingRepoUrl.Text = value; }
        }


        /// <summary>
        /// Replaces all combo items. When urls is empty or selectFirst is false, the combo keeps
        /// whatever text it already showed: for example, ["a","b"] with false gives two items, but
        /// the old text stays visible.
        /// </summary>
        public void SetRepositoryUrlList(string[] urls, bool selectFirst)
        {
            this.cmbExistingRepoUrl.Items.Clear();
            this.cmbExistingRepoUrl.Items.AddRange(urls);

            if (urls.Length > 0)
            {
                if (selectFirst)
                {
                    this.cmbExistingRepoUrl.Text = urls[0];
                    // Setting SelectedIndex as well as Text makes the first list entry the
                    // selected item, not just matching text.
                    this.cmbExistingRepoUrl.SelectedIndex = 0;
                }
            }
        }

        #endregion

        #region Constructor and Destructor

        public SetRepositoryPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();			
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer container is released only on an explicit Dispose, and the base class
			// is always called.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Business Methods

        /// <summary>
        /// Exactly one group box is enabled, matching the checked radio button; the controls inside
        /// each group follow their group's Enabled state.
        /// </summary>
        private void UpdateControls()
        {
            this.grbNewRepository.Enabled = rbAddToNewRepo.Checked;
            this.grbExistingRepository.Enabled = rbAddToExistingRepo.Checked;
        }
       
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SetRepositoryPage));
            this.panAllControls = new System.Windows.Forms.Panel();
            this.rbAddToExistingRepo = new System.Windows.Forms.RadioButton();
            this.rbAddToNewRepo = new System.Windows.Forms.RadioButton();
            this.grbExistingRepository = new System.Windows.Forms.GroupBox();
            this.linkRepoBrowser = new System.Windows.Forms.LinkLabel();
            this.cmbExistingRepoUrl = new System.Windows.Forms.ComboBox();
            this.lblNewRepoUrlPrompt = new System.Windows.Forms.Label();
            this.grbNewRepository = new System.Windows.Forms.GroupBox();
            this.panBrowseRepo = new System.Windows.Forms.Panel();
            this.btnNewRepoBrowse = new System.Windows.Forms.Button();
            this.lblNewRepoLocationPrompt = new System.Windows.Forms.Label();
            this.txtNewRepoLocation = new System.Windows.Forms.TextBox();
            this.panProgress = new System.Windows.Forms.Panel();
            this.picRepoUrlVerification = new System.Windows.Forms.PictureBox();
            this.lblRepoUrlVerification = new System.Windows.Forms.Label();
            this.panAllControls.SuspendLayout();
            this.grbExistingRepository.SuspendLayout();
            this.grbNewRepository.SuspendLayout();
            this.panBrowseRepo.SuspendLayout();
            this.panProgress.SuspendLayout();
            this.SuspendLayout();
            // 
            // panAllControls
            // 
            this.panAllControls.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panAllControls.Controls.Add(this.rbAddToExistingRepo);
            this.panAllControls.Controls.Add(this.rbAddToNewRepo);
            this.panAllControls.Controls.Add(this.grbExistingRepository);
            this.panAllControls.Controls.Add(this.grbNewRepository);
            this.panAllControls.Location = new System.Drawing.Point(0, 0);
            this.panAllControls.Name = "panAllControls";
            this.panAllControls.Size = new System.Drawing.Size(488, 304);
            this.panAllControls.TabIndex = 0;
            // 
            // rbAddToExistingRepo
            // 
            this.rbAddToExistingRepo.Location = new System.Drawing.Point(20, 104);
            this.rbAddToExistingRepo.Name = "rbAddToExistingRepo";
            this.rbAddToExistingRepo.Size = new System.Drawing.Size(160, 16);
            this.rbAddToExistingRepo.TabIndex = 6;
            this.rbAddToExistingRepo.Text = "Add to &Existing Repository";
            this.rbAddToExistingRepo.CheckedChanged += new System.EventHandler(this.rbAddToExistingRepo_CheckedChanged);
            // 
            // rbAddToNewRepo
            // 
            this.rbAddToNewRepo.Checked = true;
            this.rbAddToNewRepo.Location = new System.Drawing.Point(20, 8);
            this.rbAddToNewRepo.Name = "rbAddToNewRepo";
            this.rbAddToNewRepo.Size = new System.Drawing.Size(140, 16);
            this.rbAddToNewRepo.TabIndex = 4;
            this.rbAddToNewRepo.TabStop = true;
            this.rbAddToNewRepo.Text = "Add to &New Repository";
            this.rbAddToNewRepo.CheckedChanged += new System.EventHandler(this.rbAddToNewRepo_CheckedChanged);
            // 
            // grbExistingRepository
            // 
            this.grbExistingRepository.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grbExistingRepository.Controls.Add(this.linkRepoBrowser);
            this.grbExistingRepository.Controls.Add(this.cmbExistingRepoUrl);
            this.grbExistingRepository.Controls.Add(this.lblNewRepoUrlPrompt);
            this.grbExistingRepository.Location = new System.Drawing.Point(8, 104);
            this.grbExistingRepository.Name = "grbExistingRepository";
            this.grbExistingRepository.Size = new System.Drawing.Size(472, 92);
            this.grbExistingRepository.TabIndex = 7;
            this.grbExistingRepository.TabStop = false;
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
            // cmbExistingRepoUrl
            // 
            this.cmbExistingRepoUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbExistingRepoUrl.Location = new System.Drawing.Point(12, 40);
            this.cmbExistingRepoUrl.Name = "cmbExistingRepoUrl";
            this.cmbExistingRepoUrl.Size = new System.Drawing.Size(448, 21);
            this.cmbExistingRepoUrl.TabIndex = 1;
            // 
            // lblNewRepoUrlPrompt
            // 
            this.lblNewRepoUrlPrompt.Location = new System.Drawing.Point(12, 24);
            this.lblNewRepoUrlPrompt.Name = "lblNewRepoUrlPrompt";
            this.lblNewRepoUrlPrompt.Size = new System.Drawing.Size(192, 14);
            this.lblNewRepoUrlPrompt.TabIndex = 0;
            this.lblNewRepoUrlPrompt.Text = "Repository &URL:";
            // 
            // grbNewRepository
            // 
            this.grbNewRepository.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grbNewRepository.Controls.Add(this.panBrowseRepo);
            this.grbNewRepository.Controls.Add(this.lblNewRepoLocationPrompt);
            this.grbNewRepository.Controls.Add(this.txtNewRepoLocation);
            this.grbNewRepository.Location = new System.Drawing.Point(8, 8);
            this.grbNewRepository.Name = "grbNewRepository";
            this.grbNewRepository.Size = new System.Drawing.Size(472, 72);
            this.grbNewRepository.TabIndex = 5;
            this.grbNewRepository.TabStop = false;
            // 
            // panBrowseRepo
            // 
            this.panBrowseRepo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panBrowseRepo.Controls.Add(this.btnNewRepoBrowse);
            this.panBrowseRepo.Location = new System.Drawing.Point(424, 34);
            this.panBrowseRepo.Name = "panBrowseRepo";
            this.panBrowseRepo.Size = new System.Drawing.Size(40, 32);
            this.panBrowseRepo.TabIndex = 2;
            // 
            // btnNewRepoBrowse
            // 
            this.btnNewRepoBrowse.Location = new System.Drawing.Point(5, 4);
            this.btnNewRepoBrowse.Name = "btnNewRepoBrowse";
            this.btnNewRepoBrowse.Size = new System.Drawing.Size(30, 24);
            this.btnNewRepoBrowse.TabIndex = 0;
            this.btnNewRepoBrowse.Text = "...";
            this.btnNewRepoBrowse.Click += new System.EventHandler(this.btnNewRepoBrowse_Click);
            // 
            // lblNewRepoLocationPrompt
            // 
            this.lblNewRepoLocationPrompt.Location = new System.Drawing.Point(12, 24);
            this.lblNewRepoLocationPrompt.Name = "lblNewRepoLocationPrompt";
            this.lblNewRepoLocationPrompt.Size = new System.Drawing.Size(192, 14);
            this.lblNewRepoLocationPrompt.TabIndex = 0;
            this.lblNewRepoLocationPrompt.Text = "New repository &location:";
            // 
            // txtNewRepoLocation
            // 
            this.txtNewRepoLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtNewRepoLocation.Location = new System.Drawing.Point(12, 40);
            this.txtNewRepoLocation.Name = "txtNewRepoLocation";
            this.txtNewRepoLocation.Size = new System.Drawing.Size(408, 20);
            this.txtNewRepoLocation.TabIndex = 1;
            this.txtNewRepoLocation.Text = "";
            // 
            // panProgress
            // 
            this.panProgress.Controls.Add(this.picRepoUrlVerification);
            this.panProgress.Controls.Add(this.lblRepoUrlVerification);
            this.panProgress.Location = new System.Drawing.Point(288, 168);
            this.panProgress.Name = "panProgress";
            this.panProgress.Size = new System.Drawing.Size(176, 24);
            this.panProgress.TabIndex = 1;
            this.panProgress.Visible = false;
            // 
            // picRepoUrlVerification
            // 
            this.picRepoUrlVerification.Image = ((System.Drawing.Image)(resources.GetObject("picRepoUrlVerification.Image")));
            this.picRepoUrlVerification.Location = new System.Drawing.Point(8, 3);
            this.picRepoUrlVerification.Name = "picRepoUrlVerification";
            this.picRepoUrlVerification.Size = new System.Drawing.Size(16, 16);
            this.picRepoUrlVerification.TabIndex = 5;
            this.picRepoUrlVerification.TabStop = false;
            // 
            // lblRepoUrlVerification
            // 
            this.lblRepoUrlVerification.Location = new System.Drawing.Point(32, 5);
            this.lblRepoUrlVerification.Name = "lblRepoUrlVerification";
            this.lblRepoUrlVerification.Size = new System.Drawing.Size(136, 16);
            this.lblRepoUrlVerification.TabIndex = 4;
            this.lblRepoUrlVerification.Text = "Verifying repository URL...";
            // 
            // SetRepositoryPage
            // 
            this.Controls.Add(this.panProgress);
            this.Controls.Add(this.panAllControls);
            this.Name = "SetRepositoryPage";
            this.Size = new System.Drawing.Size(488, 304);
            this.panAllControls.ResumeLayout(false);
            this.grbExistingRepository.ResumeLayout(false);
            this.grbNewRepository.ResumeLayout(false);
            this.panBrowseRepo.ResumeLayout(false);
            this.panProgress.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        #region Event Handlers

        /// <summary>
        /// The page does no browsing itself; it only raises RepoBrowserClicked, and nothing happens
        /// when no handler is attached.
        /// </summary>
        private void linkRepoBrowser_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            if (RepoBrowserClicked != null) RepoBrowserClicked();
        }

        #endregion

        private void rbAddToNewRepo_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateControls();
        }

        private void rbAddToExistingRepo_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateControls();
        }

        public event MethodInvoker RepoBrowserClicked;
        
        /// <summary>
        /// While shown, the whole input panel is disabled and the hidden progress panel appears
        /// over its lower right. Hiding re-enables the panel, and UpdateControls then reapplies the
        /// per-group enabled states.
        /// </summary>
        public void ShowRepoUrlVerificationProgress(bool show)
        {
            panAllControls.Enabled = !show;
            panProgress.Visible = show;

            if (!show)
                UpdateControls();
        }

        /// <summary>
        /// Lets the user pick or create the folder for a new repository.
        /// </summary>
        private void btnNewRepoBrowse_Click(object sender, System.EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {

            dlg.ShowNewFolderButton = true;
            dlg.Description = "Please select folder where new Subversion repository will be created. This directory should be empty.";

            // The dialog starts from the path GetLongestExistingPath derives from the current
            // text, so a partly typed location still gives a starting point.
            string location = PriveLix.Utils.FileUtils.GetLongestExistingPath(NewRepositoryLocation);
            dlg.SelectedPath = location;

			// On Cancel the typed location is left unchanged.
			if (dlg.ShowDialog(this) == DialogResult.OK)
                NewRepositoryLocation = dlg.SelectedPath;
            }
        }

    }
}
