/*
 * Wizard page that shows the chosen working copy root in a read-only box with a browse button, and
 * an error panel below it. The browse click is only forwarded through WcRootBrowseClicked, so a
 * listener must pick the folder and set WcRoot. ShowWcRootError fills the panel with a failed or
 * warning icon, a prompt and one full path per line. HideWcRootError hides the panel again.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PriveLix.Utils;

namespace PriveLix.Core
{
	public class SetWorkingCopyPage : BasePage, IWizardPage
	{
		private System.Windows.Forms.Panel pnlWcRoot;
		private System.Windows.Forms.Label lblWcRootPrompt;
		private System.Windows.Forms.TextBox txtWcRoot;
		private System.Windows.Forms.Panel panBrowse;
		private System.Windows.Forms.Button btnWcRootBrowse;
		private System.Windows.Forms.Panel pnlWcRootError;
		private System.Windows.Forms.TextBox tbWcRootErrorMessages;
		private System.Windows.Forms.PictureBox picWcRootError;
		private System.Windows.Forms.Label lblWcRootError;
		private System.ComponentModel.Container components = null;

		public SetWorkingCopyPage()
		{
			this.InitializeComponent();
		}

        #region IWizardPage Members

        public string PageCaption
        {
            get { return "Working Copy Root"; }
        }

        public string PageDescription
        {
            get { return "Please choose appropriate working copy root folder."; }
        }

        public string NextButtonCaption
        {
            get { return "&Next >"; }
        }

        #endregion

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

		/// <summary>
		/// Lays out the root panel at the top and, below it, the error panel, which fills the rest
		/// of the page and starts hidden.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SetWorkingCopyPage));
			this.pnlWcRootError = new System.Windows.Forms.Panel();
			this.tbWcRootErrorMessages = new System.Windows.Forms.TextBox();
			this.picWcRootError = new System.Windows.Forms.PictureBox();
			this.lblWcRootError = new System.Windows.Forms.Label();
			this.pnlWcRoot = new System.Windows.Forms.Panel();
			this.lblWcRootPrompt = new System.Windows.Forms.Label();
			this.txtWcRoot = new System.Windows.Forms.TextBox();
			this.panBrowse = new System.Windows.Forms.Panel();
			this.btnWcRootBrowse = new System.Windows.Forms.Button();
			this.pnlWcRootError.SuspendLayout();
			this.pnlWcRoot.SuspendLayout();
			this.panBrowse.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlWcRootError
			// 
			this.pnlWcRootError.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.pnlWcRootError.Controls.Add(this.tbWcRootErrorMessages);
			this.pnlWcRootError.Controls.Add(this.picWcRootError);
			this.pnlWcRootError.Controls.Add(this.lblWcRootError);
			this.pnlWcRootError.Location = new System.Drawing.Point(0, 64);
			this.pnlWcRootError.Name = "pnlWcRootError";
			this.pnlWcRootError.Size = new System.Drawing.Size(480, 272);
			this.pnlWcRootError.TabIndex = 1;
			this.pnlWcRootError.Visible = false;
			// 
			// tbWcRootErrorMessages
			// 
			this.tbWcRootErrorMessages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tbWcRootErrorMessages.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tbWcRootErrorMessages.Location = new System.Drawing.Point(8, 48);
			this.tbWcRootErrorMessages.Multiline = true;
			this.tbWcRootErrorMessages.Name = "tbWcRootErrorMessages";
			this.tbWcRootErrorMessages.ReadOnly = true;
			this.tbWcRootErrorMessages.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbWcRootErrorMessages.Size = new System.Drawing.Size(464, 216);
			this.tbWcRootErrorMessages.TabIndex = 1;
			this.tbWcRootErrorMessages.TabStop = false;
			this.tbWcRootErrorMessages.Text = "";
			this.tbWcRootErrorMessages.WordWrap = false;
			// 
			// picWcRootError
			// 
			this.picWcRootError.Image = ((System.Drawing.Image)(resources.GetObject("picWcRootError.Image")));
			this.picWcRootError.Location = new System.Drawing.Point(8, 5);
			this.picWcRootError.Name = "picWcRootError";
			this.picWcRootError.Size = new System.Drawing.Size(16, 17);
			this.picWcRootError.TabIndex = 8;
			this.picWcRootError.TabStop = false;
			// 
			// lblWcRootError
			// 
			this.lblWcRootError.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblWcRootError.Location = new System.Drawing.Point(32, 8);
			this.lblWcRootError.Name = "lblWcRootError";
			this.lblWcRootError.Size = new System.Drawing.Size(440, 28);
			this.lblWcRootError.TabIndex = 0;
			this.lblWcRootError.Text = "There are files or folders included into the solution but outside of the working" +
				" copy: ";
			// 
			// pnlWcRoot
			// 
			this.pnlWcRoot.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlWcRoot.Controls.Add(this.lblWcRootPrompt);
			this.pnlWcRoot.Controls.Add(this.txtWcRoot);
			this.pnlWcRoot.Controls.Add(this.panBrowse);
			this.pnlWcRoot.Location = new System.Drawing.Point(0, 0);
			this.pnlWcRoot.Name = "pnlWcRoot";
			this.pnlWcRoot.Size = new System.Drawing.Size(480, 56);
			this.pnlWcRoot.TabIndex = 0;
			// 
			// lblWcRootPrompt
			// 
			this.lblWcRootPrompt.Location = new System.Drawing.Point(8, 8);
			this.lblWcRootPrompt.Name = "lblWcRootPrompt";
			this.lblWcRootPrompt.Size = new System.Drawing.Size(416, 16);
			this.lblWcRootPrompt.TabIndex = 0;
			this.lblWcRootPrompt.Text = "The content of this &folder will be added to Subversion:";
			// 
			// txtWcRoot
			// 
			this.txtWcRoot.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtWcRoot.Location = new System.Drawing.Point(8, 24);
			this.txtWcRoot.Name = "txtWcRoot";
			this.txtWcRoot.ReadOnly = true;
			this.txtWcRoot.Size = new System.Drawing.Size(416, 20);
			this.txtWcRoot.TabIndex = 1;
			this.txtWcRoot.Text = "";
			// 
			// panBrowse
			// 
			this.panBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.panBrowse.Controls.Add(this.btnWcRootBrowse);
			this.panBrowse.Location = new System.Drawing.Point(432, 16);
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
			// SetWorkingCopyPage
			// 
			this.Controls.Add(this.pnlWcRootError);
			this.Controls.Add(this.pnlWcRoot);
			this.Name = "SetWorkingCopyPage";
			this.Size = new System.Drawing.Size(480, 336);
			this.pnlWcRootError.ResumeLayout(false);
			this.pnlWcRoot.ResumeLayout(false);
			this.panBrowse.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		
        /// <summary>
        /// Raised by the browse button; no folder dialog is opened by this page.
        /// </summary>
        public event MethodInvoker WcRootBrowseClicked;

		private void btnWcRootBrowse_Click(object sender, System.EventArgs e)
		{
            // With no subscriber, the click does nothing.
            if (WcRootBrowseClicked != null)
            {
                WcRootBrowseClicked();
            }
		}

        public string WcRoot
        {
            get { return txtWcRoot.Text; }
            // The text box is read-only for the user, so this setter is how the path changes.
            set { txtWcRoot.Text = value; }
        }

        Image LoadImage(string name)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Reads an embedded image from this assembly by its manifest resource name.
            Stream stream = assembly.GetManifestResourceStream(name);
            return Image.FromStream(stream);
        }

        void SetWcRootErrorPic(bool fatal)
        {
            if (fatal)
            {
                picWcRootError.Image = LoadImage("PriveLix.Core.AddSolution.Resources.failed.png");
            }
            else
            {
                picWcRootError.Image = LoadImage("PriveLix.Core.AddSolution.Resources.warn.png");
            }
        }

        public void ShowWcRootError(bool fatal, string prompt, params string[] messages)
        {
            pnlWcRootError.Visible = true;
            SetWcRootErrorPic(fatal);
            lblWcRootError.Text = prompt;
            // With no messages, the text box is hidden, leaving only the icon and the prompt.
            tbWcRootErrorMessages.Visible = messages.Length > 0;
            tbWcRootErrorMessages.Clear();
            foreach (string message in messages)
            {
                // Each message is expanded with Path.GetFullPath, so relative entries resolve
                // against the process's current directory, and invalid paths throw.
                tbWcRootErrorMessages.AppendText(Path.GetFullPath(message));
                tbWcRootErrorMessages.AppendText("\r\n");
            }
        }

        public void HideWcRootError()
        {
            pnlWcRootError.Visible = false;
        }
    }
}
