/*
 * The About box: product name and version, read from this assembly, and the licence information
 * text that the caller formats and passes to SetLicenseInformation before showing the dialog.
 */
using System;
using System.Windows.Forms;

namespace PriveLix.UI
{
	public class AboutDialog : Form
	{
		private Label lblProduct;
		private Label lblCopyright;
		private TextBox tbLicenseInfo;
		private Button btnOK;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AboutDialog()
		{
			InitializeComponent();
			// Replaces the designer's placeholder with the name, a space and the assembly version
			// as four dot-separated parts.
			lblProduct.Text = "PriveLix " + typeof(AboutDialog).Assembly.GetName().Version;
		}

		/// <summary>
		/// Call before showing the dialog. The box is read-only and scrolls vertically for long
		/// text.
		/// </summary>
		public void SetLicenseInformation(string licenseInfo)
		{
			tbLicenseInfo.Text = licenseInfo;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// btnOK is both the accept and the cancel button, so Enter and Escape both close the
		/// dialog with DialogResult.OK.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblProduct = new System.Windows.Forms.Label();
			this.lblCopyright = new System.Windows.Forms.Label();
			this.tbLicenseInfo = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblProduct
			// 
			this.lblProduct.Location = new System.Drawing.Point(8, 8);
			this.lblProduct.Name = "lblProduct";
			this.lblProduct.Size = new System.Drawing.Size(368, 16);
			this.lblProduct.TabIndex = 0;
			this.lblProduct.Text = "PriveLix";
			// 
			// lblCopyright
			// 
			this.lblCopyright.Location = new System.Drawing.Point(8, 28);
			this.lblCopyright.Name = "lblCopyright";
			this.lblCopyright.Size = new System.Drawing.Size(368, 16);
			this.lblCopyright.TabIndex = 1;
			this.lblCopyright.Text = "Copyright © 2026 Example Vendor Co. All rights reserved.";
			// 
			// tbLicenseInfo
			// 
			this.tbLicenseInfo.Location = new System.Drawing.Point(8, 52);
			this.tbLicenseInfo.Multiline = true;
			this.tbLicenseInfo.Name = "tbLicenseInfo";
			this.tbLicenseInfo.ReadOnly = true;
			this.tbLicenseInfo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbLicenseInfo.Size = new System.Drawing.Size(368, 72);
			this.tbLicenseInfo.TabIndex = 2;
			this.tbLicenseInfo.TabStop = false;
			this.tbLicenseInfo.Text = "";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(296, 136);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 23);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			// 
			// AboutDialog
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(386, 168);
			this.Controls.Add(this.lblProduct);
			this.Controls.Add(this.lblCopyright);
			this.Controls.Add(this.tbLicenseInfo);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About PriveLix";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
