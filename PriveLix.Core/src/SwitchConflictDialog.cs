/*
 * Warning dialog telling the user that some files are in conflict, with an OK button, a link label
 * and a check box for suppressing the message. The constructor makes only the LINK_TEXT phrase
 * inside the label clickable, and a click starts the link's stored data through Process.Start.
 * ShowAgain returns the inverse of the check box, so the caller can read it after the dialog
 * closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PriveLix.UI;

namespace PriveLix.Core
{
	/// <summary>
	/// Message dialog for conflicts related to switch operation.
	/// </summary>
	class SwitchConflictDialog : Form
	{
		private Label lblIntro;
		private LinkLabel linkHelpTopic;
		private Panel panButtons;
		private Button btnShow;
		private SystemIconBox picIcon;
		private Panel panDoNotShow;
		private CheckBox cbDoNotShow;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private const string LINK_TEXT = "knowledge base article";

		/// <summary>
		/// Constructs message dialog form.
		/// </summary>
		public SwitchConflictDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			int linkTextIndex = linkHelpTopic.Text.IndexOf(LINK_TEXT);
			// If the label text is edited so that the phrase no longer appears, no link is added
			// and the label shows plain text.
			if (linkTextIndex >= 0)
			{
				linkHelpTopic.Links.Add(linkTextIndex, LINK_TEXT.Length, 
					"http://www.vendor.example/support/topic/00020/");
			}
		}

		/// <summary>
		/// Shows this dialog again.
		/// </summary>
		public bool ShowAgain
		{
			get
			{
				return !cbDoNotShow.Checked;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if (components != null) 
				{
					components.Dispose();
				}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblIntro = new System.Windows.Forms.Label();
			this.linkHelpTopic = new System.Windows.Forms.LinkLabel();
			this.panButtons = new System.Windows.Forms.Panel();
			this.btnShow = new System.Windows.Forms.Button();
			this.panDoNotShow = new System.Windows.Forms.Panel();
			this.cbDoNotShow = new System.Windows.Forms.CheckBox();
			this.picIcon = new PriveLix.UI.SystemIconBox();
			this.panButtons.SuspendLayout();
			this.panDoNotShow.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblIntro
			// 
			this.lblIntro.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblIntro.Location = new System.Drawing.Point(48, 8);
			this.lblIntro.Name = "lblIntro";
			this.lblIntro.Size = new System.Drawing.Size(314, 32);
			this.lblIntro.TabIndex = 1;
			this.lblIntro.Text = "Some files are in conflict. You should resolve conflicts before committing these files to repository.";
			// 
			// linkHelpTopic
			// 
			this.linkHelpTopic.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.linkHelpTopic.Location = new System.Drawing.Point(48, 40);
			this.linkHelpTopic.Name = "linkHelpTopic";
			this.linkHelpTopic.Size = new System.Drawing.Size(314, 16);
			this.linkHelpTopic.TabIndex = 2;
			this.linkHelpTopic.TabStop = true;
			this.linkHelpTopic.Text = "You can find more information in our knowledge base article.";
			this.linkHelpTopic.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkHelpTopic_LinkClicked);
			// 
			// panButtons
			// 
			this.panButtons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panButtons.Controls.Add(this.btnShow);
			this.panButtons.Location = new System.Drawing.Point(8, 87);
			this.panButtons.Name = "panButtons";
			this.panButtons.Size = new System.Drawing.Size(354, 29);
			this.panButtons.TabIndex = 1;
			// 
			// btnShow
			// 
			this.btnShow.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnShow.Location = new System.Drawing.Point(140, 3);
			this.btnShow.Name = "btnShow";
			this.btnShow.TabIndex = 0;
			this.btnShow.Text = "OK";
			// 
			// panDoNotShow
			// 
			this.panDoNotShow.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panDoNotShow.Controls.Add(this.cbDoNotShow);
			this.panDoNotShow.Location = new System.Drawing.Point(48, 56);
			this.panDoNotShow.Name = "panDoNotShow";
			this.panDoNotShow.Size = new System.Drawing.Size(312, 32);
			this.panDoNotShow.TabIndex = 0;
			// 
			// cbDoNotShow
			// 
			this.cbDoNotShow.Location = new System.Drawing.Point(0, 4);
			this.cbDoNotShow.Name = "cbDoNotShow";
			this.cbDoNotShow.Size = new System.Drawing.Size(256, 24);
			this.cbDoNotShow.TabIndex = 0;
			this.cbDoNotShow.Text = "Do not show me this message &again";
			// 
			// picIcon
			// 
			this.picIcon.Location = new System.Drawing.Point(8, 8);
			this.picIcon.Name = "picIcon";
			this.picIcon.Size = new System.Drawing.Size(32, 32);
			this.picIcon.SystemIcon = PriveLix.UI.SystemIconBox.SystemIcons.Warning;
			this.picIcon.TabIndex = 4;
			this.picIcon.TabStop = false;
			// 
			// SwitchConflictDialog
			// 
			this.AcceptButton = this.btnShow;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnShow;
			this.ClientSize = new System.Drawing.Size(370, 123);
			this.Controls.Add(this.picIcon);
			this.Controls.Add(this.panDoNotShow);
			this.Controls.Add(this.panButtons);
			this.Controls.Add(this.linkHelpTopic);
			this.Controls.Add(this.lblIntro);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SwitchConflictDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Conflicts";
			this.panButtons.ResumeLayout(false);
			this.panDoNotShow.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void linkHelpTopic_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start((string)e.Link.LinkData);
		}
	}
}
