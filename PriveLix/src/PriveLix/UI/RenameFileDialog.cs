/*
 * Asks for a new name of a solution item. OldFileName fills the edit box, and NewFileName reads
 * it back after the dialog closes with OK.
 */
using System;
using System.Windows.Forms;

namespace PriveLix.UI
{
	public class RenameFileDialog : Form
	{
		private Label lblNewName;
		private TextBox tbFileName;
		private Button btnOK;
		private Button btnCancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public RenameFileDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Write-only. SelectAll highlights the whole name, so the first keystroke replaces it.
		/// </summary>
		public string OldFileName
		{
			set
			{
				tbFileName.Text = value;
				tbFileName.SelectAll();
			}
		}

		/// <summary>
		/// Returns the box text as typed, including after Cancel, so check the dialog result before
		/// using it.
		/// </summary>
		public string NewFileName
		{
			get { return tbFileName.Text; }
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
		/// OK and Cancel set DialogResult and are also the Accept and Cancel buttons. Enter or
		/// Escape closes the modal dialog with that result, with no click handler.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblNewName = new System.Windows.Forms.Label();
			this.tbFileName = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblNewName
			// 
			this.lblNewName.Location = new System.Drawing.Point(8, 8);
			this.lblNewName.Name = "lblNewName";
			this.lblNewName.Size = new System.Drawing.Size(368, 16);
			this.lblNewName.TabIndex = 0;
			this.lblNewName.Text = "&New name:";
			// 
			// tbFileName
			// 
			this.tbFileName.Location = new System.Drawing.Point(8, 26);
			this.tbFileName.Name = "tbFileName";
			this.tbFileName.Size = new System.Drawing.Size(368, 20);
			this.tbFileName.TabIndex = 1;
			this.tbFileName.Text = "";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(208, 56);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(296, 56);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// RenameFileDialog
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(386, 88);
			this.Controls.Add(this.lblNewName);
			this.Controls.Add(this.tbFileName);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RenameFileDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Rename";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
