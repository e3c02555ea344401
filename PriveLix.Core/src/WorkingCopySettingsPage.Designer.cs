using System.ComponentModel;

namespace PriveLix.Core
{
    partial class WorkingCopySettingsPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer? components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkingCopySettingsPage));
            this.cbWcStorePristine = new System.Windows.Forms.CheckBox();
            this.lblWcStorePristine = new System.Windows.Forms.Label();
            this.linkLearnMore = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // cbWcStorePristine
            // 
            this.cbWcStorePristine.Checked = true;
            this.cbWcStorePristine.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbWcStorePristine.Location = new System.Drawing.Point(0, 0);
            this.cbWcStorePristine.Margin = new System.Windows.Forms.Padding(0);
            this.cbWcStorePristine.Name = "cbWcStorePristine";
            this.cbWcStorePristine.Size = new System.Drawing.Size(180, 19);
            this.cbWcStorePristine.TabIndex = 0;
            this.cbWcStorePristine.Text = "&Store pristine copies locally";
            // 
            // lblWcStorePristine
            // 
            this.lblWcStorePristine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblWcStorePristine.Location = new System.Drawing.Point(15, 23);
            this.lblWcStorePristine.Margin = new System.Windows.Forms.Padding(0);
            this.lblWcStorePristine.Name = "lblWcStorePristine";
            this.lblWcStorePristine.Size = new System.Drawing.Size(539, 54);
            this.lblWcStorePristine.Text = resources.GetString("lblWcStorePristine.Text");
            // 
            // linkLearnMore
            // 
            this.linkLearnMore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.linkLearnMore.Location = new System.Drawing.Point(0, 267);
            this.linkLearnMore.Margin = new System.Windows.Forms.Padding(0);
            this.linkLearnMore.Name = "linkLearnMore";
            this.linkLearnMore.Size = new System.Drawing.Size(359, 18);
            this.linkLearnMore.TabIndex = 1;
            this.linkLearnMore.TabStop = true;
            this.linkLearnMore.Text = "Learn more about working copy settings";
            this.linkLearnMore.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLearnMore_LinkClicked);
            // 
            // WorkingCopySettingsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.cbWcStorePristine);
            this.Controls.Add(this.lblWcStorePristine);
            this.Controls.Add(this.linkLearnMore);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "WorkingCopySettingsPage";
            this.Size = new System.Drawing.Size(554, 285);
            this.ResumeLayout(false);
        }

        #endregion
        private System.Windows.Forms.CheckBox cbWcStorePristine;
        private System.Windows.Forms.Label lblWcStorePristine;
        private System.Windows.Forms.LinkLabel linkLearnMore;
    }
}
