/*
 * Shows the wizard page where the user types or picks the destination URL in an existing
 * repository. The combo box holds the URL: callers fill its drop-down with SetRepositoryUrlList,
 * read or set the URL through ExistingRepositoryURL, and handle RepoBrowserClicked to open a
 * browser. While a URL is being checked, ShowRepoUrlVerificationProgress disables the input panel
 * and shows a small progress panel over its top-right corner.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PriveLix.UI;

namespace PriveLix.Core
{
	public class ExistingRepositoryPage : BasePage, IWizardPage
	{
		#region Fields

		private Panel panProgress;
		private PictureBox picRepoUrlVerification;
		private Label lblRepoUrlVerification;
		private Panel panAllControls;
		private LinkLabel linkRepoBrowser;
		private ComboBox cmbExistingRepoUrl;
		private Label lblNewRepoUrlPrompt;
        private Label lblExamples;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

		#endregion Fields

		#region Constructors

		public ExistingRepositoryPage()
		{
			InitializeComponent();
		}
		#endregion Constructors
		
		#region Properties

		public string PageCaption
		{
			get
			{
                return "Existing Repository";
			}
		}
		
		public string PageDescription
		{
			get
			{
                return "Enter destination URL in existing repository.";
			}
        }

		public string NextButtonCaption
		{
			get
			{
				return "&Next >";
			}
		}
		#endregion Properties

		#region Clean up

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion Clean up

		#region Designer generated code
		
		#region InitializeComponent

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ExistingRepositoryPage));
            this.panProgress = new System.Windows.Forms.Panel();
            this.picRepoUrlVerification = new System.Windows.Forms.PictureBox();
            this.lblRepoUrlVerification = new System.Windows.Forms.Label();
            this.panAllControls = new System.Windows.Forms.Panel();
            this.lblExamples = new System.Windows.Forms.Label();
            this.linkRepoBrowser = new System.Windows.Forms.LinkLabel();
            this.cmbExistingRepoUrl = new System.Windows.Forms.ComboBox();
            this.lblNewRepoUrlPrompt = new System.Windows.Forms.Label();
            this.panProgress.SuspendLayout();
            this.panAllControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // panProgress
            // 
            this.panProgress.Controls.Add(this.picRepoUrlVerification);
            this.panProgress.Controls.Add(this.lblRepoUrlVerification);
            this.panProgress.Location = new System.Drawing.Point(296, 8);
            this.panProgress.Name = "panProgress";
            this.panProgress.Size = new System.Drawing.Size(176, 21);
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
            this.lblRepoUrlVerification.TabIndex = 0;
            this.lblRepoUrlVerification.Text = "Verifying repository URL...";
            // 
            // panAllControls
            // 
            this.panAllControls.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panAllControls.Controls.Add(this.lblExamples);
            this.panAllControls.Controls.Add(this.linkRepoBrowser);
            this.panAllControls.Controls.Add(this.cmbExistingRepoUrl);
            this.panAllControls.Controls.Add(this.lblNewRepoUrlPrompt);
            this.panAllControls.Location = new System.Drawing.Point(8, 8);
            this.panAllControls.Name = "panAllControls";
            this.panAllControls.Size = new System.Drawing.Size(472, 288);
            this.panAllControls.TabIndex = 0;
            // 
            // lblExamples
            // 
            this.lblExamples.Location = new System.Drawing.Point(8, 48);
            this.lblExamples.Name = "lblExamples";
            this.lblExamples.Size = new System.Drawing.Size(448, 48);
            this.lblExamples.TabIndex = 5;
            this.lblExamples.Text = "Examples:\r\nhttp://server/svn/repository1/trunk\r\nfile:///C:/Repositories/repository" +
                "1/trunk";
            // 
            // linkRepoBrowser
            // 
            this.linkRepoBrowser.Location = new System.Drawing.Point(8, 96);
            this.linkRepoBrowser.Name = "linkRepoBrowser";
            this.linkRepoBrowser.Size = new System.Drawing.Size(212, 18);
            this.linkRepoBrowser.TabIndex = 2;
            this.linkRepoBrowser.TabStop = true;
            this.linkRepoBrowser.Text = "Start repository browser...";
            this.linkRepoBrowser.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkRepoBrowser_LinkClicked);
            // 
            // cmbExistingRepoUrl
            // 
            this.cmbExistingRepoUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbExistingRepoUrl.Location = new System.Drawing.Point(8, 24);
            this.cmbExistingRepoUrl.Name = "cmbExistingRepoUrl";
            this.cmbExistingRepoUrl.Size = new System.Drawing.Size(456, 21);
            this.cmbExistingRepoUrl.TabIndex = 1;
            // 
            // lblNewRepoUrlPrompt
            // 
            this.lblNewRepoUrlPrompt.Location = new System.Drawing.Point(8, 8);
            this.lblNewRepoUrlPrompt.Name = "lblNewRepoUrlPrompt";
            this.lblNewRepoUrlPrompt.Size = new System.Drawing.Size(192, 16);
            this.lblNewRepoUrlPrompt.TabIndex = 0;
            this.lblNewRepoUrlPrompt.Text = "Destination &URL:";
            // 
            // ExistingRepositoryPage
            // 
            this.Controls.Add(this.panProgress);
            this.Controls.Add(this.panAllControls);
            this.Name = "ExistingRepositoryPage";
            this.Size = new System.Drawing.Size(488, 304);
            this.panProgress.ResumeLayout(false);
            this.panAllControls.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion InitializeComponent
		
		#endregion Designer generated code

		#region Public methods

		public string ExistingRepositoryURL
		{
			get
			{
				return cmbExistingRepoUrl.Text;
			}

            set
            {
                cmbExistingRepoUrl.Text = value;
            }
		}

        public string Message
        {
            get
            {
                return "Folders for new solution created.";
            }
        }

		/// <summary>
		/// Replaces the whole drop-down list; with selectFirst and at least one URL the text
		/// becomes the first URL, otherwise whatever text was typed stays as it was.
		/// </summary>
		public void SetRepositoryUrlList(string[] urls, bool selectFirst)
		{
			cmbExistingRepoUrl.Items.Clear();
			cmbExistingRepoUrl.Items.AddRange(urls);

			if (urls.Length > 0)
			{
				if (selectFirst)
				{
					cmbExistingRepoUrl.Text = urls[0];
					cmbExistingRepoUrl.SelectedItem = (int)0;
				}
			}
		}

		private void linkRepoBrowser_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// With no subscriber the click does nothing.
			if (RepoBrowserClicked != null)
			{
				RepoBrowserClicked();
			}
		}

		public event MethodInvoker RepoBrowserClicked;

		public void ShowRepoUrlVerificationProgress(bool show)
		{
			// The input panel is disabled while the progress panel is shown, so the URL can't be
			// edited during verification; passing false reverses both.
			this.panAllControls.Enabled = !show;

			this.panProgress.Visible = show;
		}


		#endregion Public methods
	}
}
