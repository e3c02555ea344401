namespace PriveLix.Core.Licensing {
    public partial class LicenseInformationDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblCurrentLicenseKey = new System.Windows.Forms.Label();
            this.tbLicenseInformation = new PriveLix.UI.TabbedRichTextBox();
            this.lblEnterLicenseText = new System.Windows.Forms.Label();
            this.lblEnterLicenseTitle = new System.Windows.Forms.Label();
            this.lblBuyText = new System.Windows.Forms.Label();
            this.lblBuyTitle = new System.Windows.Forms.Label();
            this.btnEnterLicense = new System.Windows.Forms.Button();
            this.btnGetLicense = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.sideBanner = new System.Windows.Forms.PictureBox();
            this.ctlTopDivider = new PriveLix.UI.FrameControl();
            this.lblCommunityWarning = new System.Windows.Forms.LinkLabel();
            this.picCommunityWarning = new PriveLix.UI.SystemIconBox();
            this.lblVoteForUsLink = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.sideBanner)).BeginInit();
            this.SuspendLayout();
            // 
            // lblCurrentLicenseKey
            // 
            this.lblCurrentLicenseKey.AutoSize = true;
            this.lblCurrentLicenseKey.Location = new System.Drawing.Point(171, 13);
            this.lblCurrentLicenseKey.Name = "lblCurrentLicenseKey";
            this.lblCurrentLicenseKey.Size = new System.Drawing.Size(82, 13);
            this.lblCurrentLicenseKey.TabIndex = 6;
            this.lblCurrentLicenseKey.Text = "Installed license";
            // 
            // tbLicenseInformation
            // 
            this.tbLicenseInformation.BackColor = System.Drawing.SystemColors.Window;
            this.tbLicenseInformation.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbLicenseInformation.Location = new System.Drawing.Point(174, 29);
            this.tbLicenseInformation.Name = "tbLicenseInformation";
            this.tbLicenseInformation.ReadOnly = true;
            this.tbLicenseInformation.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.tbLicenseInformation.Size = new System.Drawing.Size(375, 42);
            this.tbLicenseInformation.TabIndex = 7;
            this.tbLicenseInformation.Text = "";
            this.tbLicenseInformation.WordWrap = false;
            // 
            // lblEnterLicenseText
            // 
            this.lblEnterLicenseText.AutoSize = true;
            this.lblEnterLicenseText.Location = new System.Drawing.Point(171, 186);
            this.lblEnterLicenseText.Name = "lblEnterLicenseText";
            this.lblEnterLicenseText.Size = new System.Drawing.Size(220, 13);
            this.lblEnterLicenseText.TabIndex = 22;
            this.lblEnterLicenseText.Text = "Enter your license key to activate PriveLix.";
            // 
            // lblEnterLicenseTitle
            // 
            this.lblEnterLicenseTitle.AutoSize = true;
            this.lblEnterLicenseTitle.Location = new System.Drawing.Point(171, 170);
            this.lblEnterLicenseTitle.Name = "lblEnterLicenseTitle";
            this.lblEnterLicenseTitle.Size = new System.Drawing.Size(125, 13);
            this.lblEnterLicenseTitle.TabIndex = 21;
            this.lblEnterLicenseTitle.Text = "Step 2: Enter license key";
            // 
            // lblBuyText
            // 
            this.lblBuyText.AutoSize = true;
            this.lblBuyText.Location = new System.Drawing.Point(171, 130);
            this.lblBuyText.Name = "lblBuyText";
            this.lblBuyText.Size = new System.Drawing.Size(233, 13);
            this.lblBuyText.TabIndex = 20;
            this.lblBuyText.Text = "Purchase or obtain an evaluation license online.";
            // 
            // lblBuyTitle
            // 
            this.lblBuyTitle.AutoSize = true;
            this.lblBuyTitle.Location = new System.Drawing.Point(171, 114);
            this.lblBuyTitle.Name = "lblBuyTitle";
            this.lblBuyTitle.Size = new System.Drawing.Size(194, 13);
            this.lblBuyTitle.TabIndex = 19;
            this.lblBuyTitle.Text = "Step 1: Buy PriveLix for Visual Studio";
            // 
            // btnEnterLicense
            // 
            this.btnEnterLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEnterLicense.Location = new System.Drawing.Point(419, 170);
            this.btnEnterLicense.Name = "btnEnterLicense";
            this.btnEnterLicense.Size = new System.Drawing.Size(130, 23);
            this.btnEnterLicense.TabIndex = 2;
            this.btnEnterLicense.Text = "&Enter License Key...";
            this.btnEnterLicense.UseVisualStyleBackColor = true;
            this.btnEnterLicense.Click += new System.EventHandler(this.btnEnterLicense_Click);
            // 
            // btnGetLicense
            // 
            this.btnGetLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnGetLicense.Location = new System.Drawing.Point(419, 114);
            this.btnGetLicense.Name = "btnGetLicense";
            this.btnGetLicense.Size = new System.Drawing.Size(130, 23);
            this.btnGetLicense.TabIndex = 1;
            this.btnGetLicense.Text = "&Get License Key....";
            this.btnGetLicense.UseVisualStyleBackColor = true;
            this.btnGetLicense.Click += new System.EventHandler(this.btnGetLicense_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(419, 320);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(130, 23);
            this.btnClose.TabIndex = 5;
            this.btnClose.Text = "&Close";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // sideBanner
            // 
            this.sideBanner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.sideBanner.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(82)))), ((int)(((byte)(88)))));
            this.sideBanner.Image = global::PriveLix.Core.Properties.Resources.SideBanner;
            this.sideBanner.ImageLocation = "";
            this.sideBanner.Location = new System.Drawing.Point( 0, 0 );
            this.sideBanner.Name = "sideBanner";
            this.sideBanner.Size = new System.Drawing.Size( 165, 355 );
            this.sideBanner.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.sideBanner.TabIndex = 15;
            this.sideBanner.TabStop = false;
            // 
            // ctlTopDivider
            // 
            this.ctlTopDivider.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ctlTopDivider.BorderSide = System.Windows.Forms.Border3DSide.Bottom;
            this.ctlTopDivider.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.ctlTopDivider.Location = new System.Drawing.Point( 165, 85 );
            this.ctlTopDivider.Name = "ctlTopDivider";
            this.ctlTopDivider.Size = new System.Drawing.Size( 396, 10 );
            this.ctlTopDivider.TabIndex = 23;
            this.ctlTopDivider.TabStop = false;
            // 
            // lblCommunityWarning
            // 
            this.lblCommunityWarning.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCommunityWarning.Location = new System.Drawing.Point(196, 242);
            this.lblCommunityWarning.Name = "lblCommunityWarning";
            this.lblCommunityWarning.Size = new System.Drawing.Size(353, 28);
            this.lblCommunityWarning.TabIndex = 3;
            this.lblCommunityWarning.TabStop = true;
            this.lblCommunityWarning.Text = "Community license is not avaliable";
            this.lblCommunityWarning.Visible = false;
            this.lblCommunityWarning.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.OnCommunityLearnMore );
            // 
            // picCommunityWarning
            // 
            this.picCommunityWarning.Location = new System.Drawing.Point(174, 245);
            this.picCommunityWarning.Name = "picCommunityWarning";
            this.picCommunityWarning.Size = new System.Drawing.Size(16, 16);
            this.picCommunityWarning.SystemIcon = PriveLix.UI.SystemIconBox.SystemIcons.Warning;
            this.picCommunityWarning.TabIndex = 25;
            this.picCommunityWarning.TabStop = false;
            this.picCommunityWarning.Visible = false;
            // 
            // lblVoteForUsLink
            // 
            this.lblVoteForUsLink.AutoSize = true;
            this.lblVoteForUsLink.Location = new System.Drawing.Point(171, 324);
            this.lblVoteForUsLink.Name = "lblVoteForUsLink";
            this.lblVoteForUsLink.Size = new System.Drawing.Size(210, 13);
            this.lblVoteForUsLink.TabIndex = 4;
            this.lblVoteForUsLink.TabStop = true;
            this.lblVoteForUsLink.Text = "Vote for PriveLix on Visual Studio Gallery";
            this.lblVoteForUsLink.Visible = false;
            this.lblVoteForUsLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.OnVoteForUsClick );
            // 
            // LicenseInformationDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size( 561, 355 );
            this.Controls.Add(this.picCommunityWarning);
            this.Controls.Add(this.lblCommunityWarning);
            this.Controls.Add(this.lblVoteForUsLink);
            this.Controls.Add(this.ctlTopDivider);
            this.Controls.Add(this.lblCurrentLicenseKey);
            this.Controls.Add(this.tbLicenseInformation);
            this.Controls.Add(this.lblEnterLicenseText);
            this.Controls.Add(this.lblEnterLicenseTitle);
            this.Controls.Add(this.lblBuyText);
            this.Controls.Add(this.lblBuyTitle);
            this.Controls.Add(this.btnEnterLicense);
            this.Controls.Add(this.btnGetLicense);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.sideBanner);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseInformationDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ShowIcon = false;
            this.Text = "Register PriveLix";
            ((System.ComponentModel.ISupportInitialize)(this.sideBanner)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblCurrentLicenseKey;
        private PriveLix.UI.TabbedRichTextBox tbLicenseInformation;
        private System.Windows.Forms.Label lblEnterLicenseText;
        private System.Windows.Forms.Label lblEnterLicenseTitle;
        private System.Windows.Forms.Label lblBuyText;
        private System.Windows.Forms.Label lblBuyTitle;
        private System.Windows.Forms.Button btnEnterLicense;
        private System.Windows.Forms.Button btnGetLicense;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.PictureBox sideBanner;
        private UI.FrameControl ctlTopDivider;
        private System.Windows.Forms.LinkLabel lblCommunityWarning;
        private UI.SystemIconBox picCommunityWarning;
        private System.Windows.Forms.LinkLabel lblVoteForUsLink;
    }
}
