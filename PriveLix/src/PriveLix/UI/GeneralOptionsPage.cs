/*
 * The general settings page: the status icon style (from StatusIconsOptionsPage), the entries
 * ignored when projects are added to Subversion, one per line, the SSH client command, whether
 * PriveLix has its own top-level menu, and a link that opens the TortoiseSVN settings.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PriveLix.UI
{
    /// <summary>
    /// The properties map straight onto the controls created in InitializeComponent, so callers see
    /// live control state. The link only raises ShowTortoiseSetting and does nothing else.
    /// </summary>
    public class GeneralOptionsPage : StatusIconsOptionsPage, IGeneralOptionsPage
    {
        private Label lblIgnores;
        private TextBox edtIgnores;
        private Label lblSSHClient;
        private TextBox edtSSHClient;
        private CheckBox chkTopLevelMenu;
        private LinkLabel lnkTortoiseSvnSettings;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private Container components = null;

        /// <summary>
        /// Raised with no arguments when the link is clicked. The page opens no settings itself, so
        /// it is left to whatever subscribes.
        /// </summary>
        public event MethodInvoker ShowTortoiseSetting;

        public GeneralOptionsPage()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Each line of the multiline box is one entry. The getter returns the lines exactly as
        /// typed, so a blank line in the middle comes back as an empty string.
        /// </summary>
        public string[] ProjectIgnores
        {
            get { return edtIgnores.Lines; }
            set
            {
                edtIgnores.Lines = value;
                // Setting Lines can leave text highlighted; zeroing the selection length keeps the
                // replaced list from showing as selected.
                edtIgnores.SelectionLength = 0;
            }
        }

        public string SSHClient
        {
            get { return edtSSHClient.Text; }
            set { edtSSHClient.Text = value; }
        }

        public bool TopLevelMenuEnabled
        {
            get { return chkTopLevelMenu.Checked; }
            set { chkTopLevelMenu.Checked = value; }
        }

        /// <summary>
        /// Controls stack down the page from y 82 to the link at y 270 with tab indexes 1 to 6. The
        /// link's LinkClicked is wired here to the handler below.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblIgnores = new System.Windows.Forms.Label();
            this.edtIgnores = new System.Windows.Forms.TextBox();
            this.lblSSHClient = new System.Windows.Forms.Label();
            this.edtSSHClient = new System.Windows.Forms.TextBox();
            this.chkTopLevelMenu = new System.Windows.Forms.CheckBox();
            this.lnkTortoiseSvnSettings = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // lblIgnores
            // 
            this.lblIgnores.AutoSize = true;
            this.lblIgnores.Location = new System.Drawing.Point(0, 82);
            this.lblIgnores.Name = "lblIgnores";
            this.lblIgnores.TabIndex = 1;
            this.lblIgnores.Text = "Folders and files to be &ignored while adding projects to Subversion:";
            // 
            // edtIgnores
            // 
            this.edtIgnores.AcceptsReturn = true;
            this.edtIgnores.Location = new System.Drawing.Point(0, 98);
            this.edtIgnores.Multiline = true;
            this.edtIgnores.Name = "edtIgnores";
            this.edtIgnores.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.edtIgnores.Size = new System.Drawing.Size(395, 96);
            this.edtIgnores.TabIndex = 2;
            this.edtIgnores.WordWrap = false;
            // 
            // lblSSHClient
            // 
            this.lblSSHClient.AutoSize = true;
            this.lblSSHClient.Location = new System.Drawing.Point(0, 202);
            this.lblSSHClient.Name = "lblSSHClient";
            this.lblSSHClient.TabIndex = 3;
            this.lblSSHClient.Text = "&SSH client:";
            // 
            // edtSSHClient
            // 
            this.edtSSHClient.Location = new System.Drawing.Point(0, 218);
            this.edtSSHClient.Name = "edtSSHClient";
            this.edtSSHClient.Size = new System.Drawing.Size(395, 20);
            this.edtSSHClient.TabIndex = 4;
            // 
            // chkTopLevelMenu
            // 
            this.chkTopLevelMenu.AutoSize = true;
            this.chkTopLevelMenu.Location = new System.Drawing.Point(0, 246);
            this.chkTopLevelMenu.Name = "chkTopLevelMenu";
            this.chkTopLevelMenu.TabIndex = 5;
            this.chkTopLevelMenu.Text = "Show PriveLix &menu in the main menu bar";
            this.chkTopLevelMenu.UseVisualStyleBackColor = true;
            // 
            // lnkTortoiseSvnSettings
            // 
            this.lnkTortoiseSvnSettings.AutoSize = true;
            this.lnkTortoiseSvnSettings.Location = new System.Drawing.Point(0, 270);
            this.lnkTortoiseSvnSettings.Name = "lnkTortoiseSvnSettings";
            this.lnkTortoiseSvnSettings.TabIndex = 6;
            this.lnkTortoiseSvnSettings.TabStop = true;
            this.lnkTortoiseSvnSettings.Text = "TortoiseSVN Settings...";
            this.lnkTortoiseSvnSettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkTortoiseSvnSettings_LinkClicked);
            // 
            // GeneralOptionsPage
            // 
            this.Controls.Add(this.lblIgnores);
            this.Controls.Add(this.edtIgnores);
            this.Controls.Add(this.lblSSHClient);
            this.Controls.Add(this.edtSSHClient);
            this.Controls.Add(this.chkTopLevelMenu);
            this.Controls.Add(this.lnkTortoiseSvnSettings);
            this.Name = "GeneralOptionsPage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Runs on any click of the TortoiseSVN settings link, whichever part of the link was
        /// clicked.
        /// </summary>
        private void lnkTortoiseSvnSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Raised only if someone subscribed.
            if (ShowTortoiseSetting != null) ShowTortoiseSetting();
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer container is disposed only when disposing is true and it is non-null.
			// The base class is disposed on every path.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
    }
}
