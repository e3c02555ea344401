/*
 * Implements the WinForms dialog for getting a solution from Subversion as a passive view that
 * collects a repository URL, a solution name and a local location and exposes them as properties.
 * Control events are not acted on here; each is turned into one of the public events, whose
 * subscribers are run through SafeCallback.Invoke with ShowErrorMessageBox passed alongside. The
 * subscriber drives the dialog back through methods such as SetRepositoryUrlList, EnableControls,
 * ShowProgressAnimation, ShowMessageText and CloseDialog. OK does not close the form by itself;
 * the form closes when CloseDialog sets DialogResult, or on Cancel when the CancelButtonClicked
 * subscribers allow it.
 */
namespace PriveLix.Core
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
    using System.Windows.Forms;
    using System.Text;
    using PriveLix.Utils;
    using ManagedSVN;

	public class OpenSolutionDialog : Form, IOpenSolutionDialog
    {
        /// <summary>
        /// Each public event below stores its subscribers in a private backing event through custom
        /// add/remove accessors; the control handlers read these backing fields and skip the call
        /// when they are null, meaning nobody subscribed.
        /// </summary>
        private event MethodInvoker repoBrowserClicked;

        public event MethodInvoker RepoBrowserClicked
        {
            add
            {
                repoBrowserClicked = repoBrowserClicked + value;
            }
            remove
            {
                repoBrowserClicked = repoBrowserClicked - value;
            }
        }

        private event MethodInvoker repoListClicked;

        public event MethodInvoker RepoListClicked
        {
            add
            {
                repoListClicked = repoListClicked + value;
            }
            remove
            {
                repoListClicked = repoListClicked - value;
            }
        }

        private event MethodInvoker locationBrowseClicked;

        public event MethodInvoker LocationBrowseClicked
        {
            add
            {
                locationBrowseClicked = locationBrowseClicked + value;
            }
            remove
            {
                locationBrowseClicked = locationBrowseClicked - value;
            }
        }

        private event MethodInvoker okButtonClicked;

        public event MethodInvoker OkButtonClicked
        {
            add
            {
                okButtonClicked = okButtonClicked + value;
            }
            remove
            {
                okButtonClicked = okButtonClicked - value;
            }
        }

        private event MethodInvoker wcRootChanged;

        public event MethodInvoker WcRootChanged
        {
            add
            {
                wcRootChanged = wcRootChanged + value;
            }
            remove
            {
                wcRootChanged = wcRootChanged - value;
            }
        }

        /// <summary>
        /// Same pattern, via Delegate.Combine/Remove; its subscribers decide in
        /// OpenSolutionDialog_Closing whether a close without DialogResult.OK may go ahead.
        /// </summary>
        private event DialogCancelButtonClickedDelegate cancelButtonClicked;

        public event DialogCancelButtonClickedDelegate CancelButtonClicked
        {
            add
            {
                cancelButtonClicked = (DialogCancelButtonClickedDelegate)
                    Delegate.Combine(cancelButtonClicked, value);
            }
            remove
            {
                cancelButtonClicked = (DialogCancelButtonClickedDelegate)
                    Delegate.Remove(cancelButtonClicked, value);
            }
        }
        
        /// <summary>
        /// Never assigned in the shown code, so it stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Panel panOkCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.LinkLabel linkRepoBrowser;
        private System.Windows.Forms.ComboBox cmbExistingRepoUrl;
        private System.Windows.Forms.Label lblNewRepoUrlPrompt;
        private System.Windows.Forms.Panel panBrowse;
        private System.Windows.Forms.PictureBox picProgressAnimation;
        private System.Windows.Forms.TextBox txtSolutionName;
        private System.Windows.Forms.TextBox txtSolutionLocation;
        private System.Windows.Forms.Button btnSolutionLocationBrowse;
        private System.Windows.Forms.Label lblSolutionLocationPrompt;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Label lblSolutionNamePrompt;

        /// <summary>
        /// Builds the controls between SuspendLayout and ResumeLayout so layout is applied in one
        /// pass. btnOK has no DialogResult, so clicking it or pressing Enter only raises
        /// OkButtonClicked; btnCancel carries DialogResult.Cancel and is the CancelButton, so it or
        /// Escape starts a close. Both text boxes share txtLocationOrName_TextChanged, and the
        /// progress image comes from the form's resources and starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OpenSolutionDialog));
            this.panOkCancel = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.linkRepoBrowser = new System.Windows.Forms.LinkLabel();
            this.cmbExistingRepoUrl = new System.Windows.Forms.ComboBox();
            this.lblNewRepoUrlPrompt = new System.Windows.Forms.Label();
            this.txtSolutionLocation = new System.Windows.Forms.TextBox();
            this.panBrowse = new System.Windows.Forms.Panel();
            this.btnSolutionLocationBrowse = new System.Windows.Forms.Button();
            this.lblSolutionLocationPrompt = new System.Windows.Forms.Label();
            this.picProgressAnimation = new System.Windows.Forms.PictureBox();
            this.lblMessage = new System.Windows.Forms.Label();
            this.txtSolutionName = new System.Windows.Forms.TextBox();
            this.lblSolutionNamePrompt = new System.Windows.Forms.Label();
            this.panOkCancel.SuspendLayout();
            this.panBrowse.SuspendLayout();
            this.SuspendLayout();
            this.panOkCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.panOkCancel.Controls.Add(this.btnCancel);
            this.panOkCancel.Controls.Add(this.btnOK);
            this.panOkCancel.Location = new System.Drawing.Point(204, 196);
            this.panOkCancel.Name = "panOkCancel";
            this.panOkCancel.Size = new System.Drawing.Size(176, 32);
            this.panOkCancel.TabIndex = 9;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(93, 5);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnOK.Location = new System.Drawing.Point(4, 5);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            this.linkRepoBrowser.Location = new System.Drawing.Point(12, 56);
            this.linkRepoBrowser.Name = "linkRepoBrowser";
            this.linkRepoBrowser.Size = new System.Drawing.Size(160, 16);
            this.linkRepoBrowser.TabIndex = 2;
            this.linkRepoBrowser.TabStop = true;
            this.linkRepoBrowser.Text = "Start repository browser...";
            this.linkRepoBrowser.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkRepoBrowser_LinkClicked);
            this.cmbExistingRepoUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbExistingRepoUrl.Location = new System.Drawing.Point(12, 28);
            this.cmbExistingRepoUrl.Name = "cmbExistingRepoUrl";
            this.cmbExistingRepoUrl.Size = new System.Drawing.Size(364, 21);
            this.cmbExistingRepoUrl.TabIndex = 1;
            this.cmbExistingRepoUrl.DropDown += new System.EventHandler(this.cmbExistingRepoUrl_DropDown);
            this.lblNewRepoUrlPrompt.Location = new System.Drawing.Point(12, 12);
            this.lblNewRepoUrlPrompt.Name = "lblNewRepoUrlPrompt";
            this.lblNewRepoUrlPrompt.Size = new System.Drawing.Size(192, 14);
            this.lblNewRepoUrlPrompt.TabIndex = 0;
            this.lblNewRepoUrlPrompt.Text = "Repository &URL:";
            this.txtSolutionLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSolutionLocation.Location = new System.Drawing.Point(12, 140);
            this.txtSolutionLocation.Name = "txtSolutionLocation";
            this.txtSolutionLocation.Size = new System.Drawing.Size(324, 20);
            this.txtSolutionLocation.TabIndex = 6;
            this.txtSolutionLocation.Text = "";
            this.txtSolutionLocation.TextChanged += new System.EventHandler(this.txtLocationOrName_TextChanged);
            this.panBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
            this.panBrowse.Controls.Add(this.btnSolutionLocationBrowse);
            this.panBrowse.Location = new System.Drawing.Point(340, 132);
            this.panBrowse.Name = "panBrowse";
            this.panBrowse.Size = new System.Drawing.Size(40, 32);
            this.panBrowse.TabIndex = 7;
            this.btnSolutionLocationBrowse.Location = new System.Drawing.Point(5, 4);
            this.btnSolutionLocationBrowse.Name = "btnSolutionLocationBrowse";
            this.btnSolutionLocationBrowse.Size = new System.Drawing.Size(30, 24);
            this.btnSolutionLocationBrowse.TabIndex = 0;
            this.btnSolutionLocationBrowse.Tag = "";
            this.btnSolutionLocationBrowse.Text = "...";
            this.btnSolutionLocationBrowse.Click += new System.EventHandler(this.btnSolutionLocationBrowse_Click);
            this.lblSolutionLocationPrompt.Location = new System.Drawing.Point(12, 124);
            this.lblSolutionLocationPrompt.Name = "lblSolutionLocationPrompt";
            this.lblSolutionLocationPrompt.Size = new System.Drawing.Size(208, 16);
            this.lblSolutionLocationPrompt.TabIndex = 5;
            this.lblSolutionLocationPrompt.Text = "&Location:";
            this.picProgressAnimation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.picProgressAnimation.Image = ((System.Drawing.Image)(resources.GetObject("picProgressAnimation.Image")));
            this.picProgressAnimation.Location = new System.Drawing.Point(12, 196);
            this.picProgressAnimation.Name = "picProgressAnimation";
            this.picProgressAnimation.Size = new System.Drawing.Size(32, 32);
            this.picProgressAnimation.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picProgressAnimation.TabIndex = 7;
            this.picProgressAnimation.TabStop = false;
            this.picProgressAnimation.Visible = false;
            this.lblMessage.Location = new System.Drawing.Point(12, 172);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(364, 14);
            this.lblMessage.TabIndex = 8;
            this.txtSolutionName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSolutionName.Location = new System.Drawing.Point(12, 96);
            this.txtSolutionName.Name = "txtSolutionName";
            this.txtSolutionName.Size = new System.Drawing.Size(364, 20);
            this.txtSolutionName.TabIndex = 4;
            this.txtSolutionName.Text = "";
            this.txtSolutionName.TextChanged += new System.EventHandler(this.txtLocationOrName_TextChanged);
            this.lblSolutionNamePrompt.Location = new System.Drawing.Point(12, 80);
            this.lblSolutionNamePrompt.Name = "lblSolutionNamePrompt";
            this.lblSolutionNamePrompt.Size = new System.Drawing.Size(208, 16);
            this.lblSolutionNamePrompt.TabIndex = 3;
            this.lblSolutionNamePrompt.Text = "&Name:";
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(390, 235);
            this.Controls.Add(this.txtSolutionName);
            this.Controls.Add(this.txtSolutionLocation);
            this.Controls.Add(this.lblSolutionNamePrompt);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.picProgressAnimation);
            this.Controls.Add(this.panBrowse);
            this.Controls.Add(this.lblSolutionLocationPrompt);
            this.Controls.Add(this.linkRepoBrowser);
            this.Controls.Add(this.cmbExistingRepoUrl);
            this.Controls.Add(this.lblNewRepoUrlPrompt);
            this.Controls.Add(this.panOkCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OpenSolutionDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Get Solution from Subversion";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.OpenSolutionDialog_Closing);
            this.panOkCancel.ResumeLayout(false);
            this.panBrowse.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public OpenSolutionDialog()
        {
            InitializeComponent();
        }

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

        /// <summary>
        /// Raised each time the drop-down list opens; the handlers below share this shape of a null
        /// check followed by SafeCallback.Invoke.
        /// </summary>
        private void cmbExistingRepoUrl_DropDown(object sender, System.EventArgs e)
        {
            if (null != repoListClicked)
            {
                SafeCallback.Invoke(repoListClicked, ShowErrorMessageBox);
            }
        }

        private void linkRepoBrowser_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            if(null!=repoBrowserClicked)
            {
                SafeCallback.Invoke(repoBrowserClicked, ShowErrorMessageBox);
            }
        }

        private void btnSolutionLocationBrowse_Click(object sender, System.EventArgs e)
        {
            if(locationBrowseClicked!=null)
            {
                SafeCallback.Invoke(locationBrowseClicked, ShowErrorMessageBox);
            }
        }

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            if(okButtonClicked!=null)
            {
                SafeCallback.Invoke(okButtonClicked, ShowErrorMessageBox);
            }
        }

        /// <summary>
        /// Runs on every close attempt. This handler never blocks a close whose DialogResult is OK,
        /// as set by CloseDialog(true); otherwise, when CancelButtonClicked has subscribers, their
        /// delegate is wrapped as a BooleanMethodInvoker and the close is cancelled whenever
        /// SafeCallback.Invoke returns false.
        /// </summary>
        private void OpenSolutionDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.DialogResult != DialogResult.OK && cancelButtonClicked != null )
            {
                e.Cancel = !SafeCallback.Invoke(
                    new BooleanMethodInvoker(cancelButtonClicked),
                    ShowErrorMessageBox);
            }
        }

        /// <summary>
        /// Fires for edits to either the name or the location box, and also when the SolutionName
        /// or SolutionLocation setters change the text, so WcRootChanged subscribers see changes
        /// made by code too.
        /// </summary>
        private void txtLocationOrName_TextChanged(object sender, System.EventArgs e)
        {
            if (this.wcRootChanged != null)
            {
                SafeCallback.Invoke(wcRootChanged, ShowErrorMessageBox);
            }
        }

        /// <summary>
        /// Text that URL.IsURL accepts is returned unchanged; any other text is passed through
        /// URL.MakeLocalURL. The setter stores the text as given.
        /// </summary>
        public String RepositoryURL
        {
            get
            {
                if (URL.IsURL(this.cmbExistingRepoUrl.Text))
                {
                    return this.cmbExistingRepoUrl.Text;
                }
                
                return URL.MakeLocalURL(this.cmbExistingRepoUrl.Text);
            }
            set
            {
                this.cmbExistingRepoUrl.Text = value;
            }
        }

        public String SolutionName
        {
            get
            {
                return txtSolutionName.Text;
            }
            set
            {
                txtSolutionName.Text = value;
            }
        }

        public String SolutionLocation
        {
            get
            {
                return txtSolutionLocation.Text;
            }
            set
            {
                txtSolutionLocation.Text = value;
            }
        }

        /// <summary>
        /// TextBox.Modified becomes true on user edits and resets to false whenever the text is set
        /// by code, so this tells whether the user typed the name rather than it being filled in
        /// through SolutionName.
        /// </summary>
        public bool SolutionNameModified
        {
            get
            {
                return txtSolutionName.Modified;
            }
        }

        /// <summary>
        /// Clearing first makes repeated calls replace the list instead of appending to it.
        /// </summary>
        public void SetRepositoryUrlList(String[] urls)
        {
            cmbExistingRepoUrl.Items.Clear();
            cmbExistingRepoUrl.Items.AddRange(urls);
        }

        public DialogResult ShowModalDialog(IWin32Window owner)
        {
            return this.ShowDialog(owner);
        }

        /// <summary>
        /// Setting DialogResult on a form shown with ShowDialog closes it; with OK the Closing
        /// handler lets the close through, with Cancel it still consults CancelButtonClicked.
        /// </summary>
        public void CloseDialog(bool ok)
        {
            this.DialogResult = ok ? DialogResult.OK : DialogResult.Cancel;
        }

        public void ShowErrorMessageBox(String message)
        {
            MessageBox.Show(
                this, message, "PriveLix", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public bool ShowYesNoMessageBox(String message)
        {
            return DialogResult.Yes == MessageBox.Show(this, message, "PriveLix",
                                                       MessageBoxButtons.YesNo,
                                                       MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Only RepositoryUrl and WorkingCopyRoot map to a control; for those the private overload
        /// moves focus to the matching control, and any other field value has no effect.
        /// </summary>
        public void SetError(OpenSolutionDialogField field, String message)
        {
            if (field == OpenSolutionDialogField.RepositoryUrl)
            {
                SetError(cmbExistingRepoUrl, message);
            }

            if (field == OpenSolutionDialogField.WorkingCopyRoot)
            {
                SetError(txtSolutionLocation, message);
            }
        }

        public void ClearErrors()
        {
        }

        private void SetError(Control control, String message)
        {
            control.Focus();
        }

        public void ShowProgressAnimation(bool show)
        {
            picProgressAnimation.Visible = show;
        }

        /// <summary>
        /// Controls lists only the form's direct children, so the loop toggles the panels and not
        /// the buttons inside them. The progress image, message label and OK/Cancel panel are then
        /// re-enabled so status stays visible and Cancel stays usable while the rest is disabled;
        /// OK follows the flag.
        /// </summary>
        public void EnableControls(bool enable)
        {
            foreach (Control control in Controls)
            {
                control.Enabled = enable;
            }
            picProgressAnimation.Enabled = true;
            lblMessage.Enabled = true;
            panOkCancel.Enabled = true;

            btnOK.Enabled = enable;
            btnCancel.Enabled = true;
        }

        /// <summary>
        /// Shows the credentials prompt with this dialog as owner and returns whatever
        /// SimpleAuthDialog.AskSimpleCredentials returns.
        /// </summary>
        public SimpleCredentials DoSimpleAuth(String realm,
                                              SimpleCredentials initialCreds)
        {
            return SimpleAuthDialog.AskSimpleCredentials(this, realm, initialCreds);
        }

        public void ShowMessageText(String text)
        {
            lblMessage.Text = text;
        }

        public void EnableOK(bool enable)
        {
            btnOK.Enabled = enable;
        }

        /// <summary>
        /// Measures str in the label's font against the label's display rectangle and returns how
        /// many characters fit, which ShowMessageText compares with the full length.
        /// </summary>
        private int MeasureMessageString(String str)
        {
            using(Graphics graphics = lblMessage.CreateGraphics())
            {
                int charsFitted = 0;
                int linesFilled = 0;
                
                SizeF size = new SizeF(lblMessage.DisplayRectangle.Width, 
                                       lblMessage.DisplayRectangle.Height);
                graphics.MeasureString( str, lblMessage.Font, size,
                                        StringFormat.GenericDefault, out charsFitted, out linesFilled);
                return charsFitted;
            }
        }

        /// <summary>
        /// Formats the message with the full path and shortens the path only when the text does not
        /// fit. The room left for the path is the fitted count minus the length of the format
        /// filled with an empty string: for the format "Checking {0}" (9 characters without the
        /// path) and 60 characters that fit, maxLength is 51, which sizes the buffer and the limit
        /// passed to Win32.PathCompactPathEx.
        /// </summary>
        public void ShowMessageText(String format, String path)
        {
            String text = String.Format( format, path );
            int strLength = MeasureMessageString( text );
            if ( strLength < text.Length )
            {
                String baseStr = String.Format( format, "" );
                int maxLength = strLength - baseStr.Length;
                StringBuilder shortenedPath = new StringBuilder( maxLength );
                
                Win32.PathCompactPathEx( shortenedPath, path, maxLength, 0 );
                text = String.Format( format, shortenedPath.ToString() );
            }
            lblMessage.Text = text;
        }
    }
}
