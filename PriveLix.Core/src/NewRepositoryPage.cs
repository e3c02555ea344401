/*
 * Wizard page where the user chooses a folder for a new Subversion repository. The location is
 * kept in a text box and exposed as NewRepositoryLocation; a browse button opens a folder dialog
 * that starts from that location and writes the chosen folder back. The page also supplies the
 * caption, description, message and Next button text that the wizard reads.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PriveLix.UI;
using PriveLix.Utils;

namespace PriveLix.Core
{
	public class NewRepositoryPage : BasePage, IWizardPage
	{
		/// <summary>
		/// Holds the browse button so that it stays at the top right when the page is resized,
		/// while the text box stretches.
		/// </summary>
		private System.Windows.Forms.Panel panBrowseRepo;
		private System.Windows.Forms.Button btnNewRepoBrowse;
		private System.Windows.Forms.Label lblNewRepoLocationPrompt;
		private System.Windows.Forms.TextBox txtNewRepoLocation;
		private System.Windows.Forms.Label lblExplain;

		private System.ComponentModel.Container components = null;

		public NewRepositoryPage()
		{
			InitializeComponent();
		}

		#region IWizardPage Memebers
		/// <summary>
		/// Reads and writes the text box directly, so a value set here appears on the page and user
		/// edits appear here.
		/// </summary>
		public string NewRepositoryLocation
		{
			get { return txtNewRepoLocation.Text; }
			set { txtNewRepoLocation.Text = value; }
		}

		public string PageCaption
		{
			get { return "New Repository"; }
		}

		public string PageDescription
		{
			get { return "Select new repository location."; }
		}

		public string Message
		{
			get { return "Default project structure created."; }
		}

		public string NextButtonCaption
		{
			get { return "&Next >"; }
		}
		#endregion IWizardPage Members

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panBrowseRepo = new System.Windows.Forms.Panel();
			this.btnNewRepoBrowse = new System.Windows.Forms.Button();
			this.lblNewRepoLocationPrompt = new System.Windows.Forms.Label();
			this.txtNewRepoLocation = new System.Windows.Forms.TextBox();
			this.lblExplain = new System.Windows.Forms.Label();
			this.panBrowseRepo.SuspendLayout();
			this.SuspendLayout();
			// 
			// panBrowseRepo
			// 
			this.panBrowseRepo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.panBrowseRepo.Controls.Add(this.btnNewRepoBrowse);
			this.panBrowseRepo.Location = new System.Drawing.Point(432, 24);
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
			this.lblNewRepoLocationPrompt.Location = new System.Drawing.Point(16, 16);
			this.lblNewRepoLocationPrompt.Name = "lblNewRepoLocationPrompt";
			this.lblNewRepoLocationPrompt.Size = new System.Drawing.Size(192, 16);
			this.lblNewRepoLocationPrompt.TabIndex = 0;
			this.lblNewRepoLocationPrompt.Text = "Repository &location:";
			// 
			// txtNewRepoLocation
			// 
			this.txtNewRepoLocation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.txtNewRepoLocation.Location = new System.Drawing.Point(16, 32);
			this.txtNewRepoLocation.Name = "txtNewRepoLocation";
			this.txtNewRepoLocation.Size = new System.Drawing.Size(408, 20);
			this.txtNewRepoLocation.TabIndex = 1;
			this.txtNewRepoLocation.Text = "";
			// 
			// lblExplain
			// 
			this.lblExplain.Location = new System.Drawing.Point(16, 56);
			this.lblExplain.Name = "lblExplain";
			this.lblExplain.Size = new System.Drawing.Size(408, 32);
			this.lblExplain.TabIndex = 5;
			this.lblExplain.Text = "New repository can be created on local disk or network share. Folder should not e" +
				"xist or be empty.";
			// 
			// NewRepositoryPage
			// 
			this.Controls.Add(this.lblExplain);
			this.Controls.Add(this.panBrowseRepo);
			this.Controls.Add(this.lblNewRepoLocationPrompt);
			this.Controls.Add(this.txtNewRepoLocation);
			this.Name = "NewRepositoryPage";
			this.Size = new System.Drawing.Size(488, 304);
			this.panBrowseRepo.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion Component Designer generated code

		private void btnNewRepoBrowse_Click(object sender, System.EventArgs e)
		{
			using (FolderBrowserDialog dlg = new FolderBrowserDialog())
			{
				dlg.ShowNewFolderButton = true;
				dlg.Description = "Please select folder where new Subversion repository will be created. This directory should be empty.";
				try
				{
					// Starts the dialog from the longest existing part of the typed location; any
					// exception here is swallowed, and the dialog keeps its default start folder.
					dlg.SelectedPath = FileUtils.GetLongestExistingPath(NewRepositoryLocation);
				}
				catch {}

				// If the dialog is cancelled, the typed location is left unchanged.
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					NewRepositoryLocation = dlg.SelectedPath;
				}
			}
		}
	}
}
