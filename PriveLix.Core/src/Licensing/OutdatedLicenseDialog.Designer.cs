using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PriveLix.Core;

namespace PriveLix.Core.Licensing
{
    partial class OutdatedLicenseDialog
    {
        private IContainer components;
        private Button btnOK;
        private UI.SystemIconBox ctlIcon;
        private LinkLabel lblMessage;

        protected override void Dispose( bool disposing )
        {
            if ( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.btnOK = new System.Windows.Forms.Button();
            this.lblMessage = new System.Windows.Forms.LinkLabel();
            this.ctlIcon = new PriveLix.UI.SystemIconBox();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnOK.Location = new System.Drawing.Point(342, 84);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMessage.LinkArea = new System.Windows.Forms.LinkArea(104, 19);
            this.lblMessage.Location = new System.Drawing.Point(64, 20);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(353, 53);
            this.lblMessage.TabIndex = 2;
            this.lblMessage.TabStop = true;
            this.lblMessage.Text = "The license key you have entered is not valid for PriveLix 5.x.\r\n\r\nPlease renew " +
                "your license using the online upgrade form.";
            this.lblMessage.UseCompatibleTextRendering = true;
            this.lblMessage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblMessage_LinkClicked);
            // 
            // ctlIcon
            // 
            this.ctlIcon.Location = new System.Drawing.Point(20, 20);
            this.ctlIcon.Name = "ctlIcon";
            this.ctlIcon.Size = new System.Drawing.Size(32, 32);
            this.ctlIcon.SystemIcon = PriveLix.UI.SystemIconBox.SystemIcons.Information;
            this.ctlIcon.TabIndex = 1;
            this.ctlIcon.TabStop = false;
            // 
            // OutdatedLicenseDialog
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(429, 119);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.ctlIcon);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OutdatedLicenseDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "PriveLix";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
