/*
 * Lets the user choose what double-clicking a pending change does, through two radio buttons in
 * one group box. The radio buttons hold the only state. The PendingChangesDoubleClickAction
 * property maps the enum to whichever button is checked and back, so callers never touch the
 * controls. Open file is checked by default when the page is built.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PriveLix.UI
{
    public interface IPendingChangesOptionsPage: IOptionsPage
    {
        PendingChangesDoubleClickAction PendingChangesDoubleClickAction { get; set; }
    }

	public class PendingChangesOptionsPage : BaseOptionsPage, IPendingChangesOptionsPage
    {
        private GroupBox grpPendingChanges;
        private RadioButton rbShowDiff;
        private RadioButton rbOpenFile;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private Container components = null;

        public PendingChangesOptionsPage()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Reading and writing this property goes straight through to the radio buttons, so it
        /// reflects the user's unsaved choice.
        /// </summary>
        public PendingChangesDoubleClickAction PendingChangesDoubleClickAction
        {
            get { return this.GetPendingChangesDoubleClickAction(); }
            set { this.SetPendingChangesDoubleClickAction(value); }
        }

        private PendingChangesDoubleClickAction GetPendingChangesDoubleClickAction()
        {
            if (rbOpenFile.Checked)
                return PendingChangesDoubleClickAction.OpenFile;

            if (rbShowDiff.Checked)
                return PendingChangesDoubleClickAction.ShowChanges;

            // This is reached only when neither button is checked, and it falls back to OpenFile,
            // which matches the designer default.
            return PendingChangesDoubleClickAction.OpenFile;
        }

        /// <summary>
        /// Checking one button clears the other because they share a container. A value outside the
        /// two cases leaves the current choice unchanged.
        /// </summary>
        private void SetPendingChangesDoubleClickAction(PendingChangesDoubleClickAction action)
        {
            switch (action)
            {
                case PendingChangesDoubleClickAction.OpenFile:
                    rbOpenFile.Checked = true;
                    break;
                case PendingChangesDoubleClickAction.ShowChanges:
                    rbShowDiff.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// The Open file button starts checked so that the getter has a definite answer before any
        /// value is set.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpPendingChanges = new System.Windows.Forms.GroupBox();
            this.rbShowDiff = new System.Windows.Forms.RadioButton();
            this.rbOpenFile = new System.Windows.Forms.RadioButton();
            this.grpPendingChanges.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpPendingChanges
            // 
            this.grpPendingChanges.Controls.Add(this.rbShowDiff);
            this.grpPendingChanges.Controls.Add(this.rbOpenFile);
            this.grpPendingChanges.Location = new System.Drawing.Point(0, 3);
            this.grpPendingChanges.Name = "grpPendingChanges";
            this.grpPendingChanges.Size = new System.Drawing.Size(395, 71);
            this.grpPendingChanges.TabIndex = 1;
            this.grpPendingChanges.TabStop = false;
            this.grpPendingChanges.Text = "Double Click Action";
            // 
            // rbShowDiff
            // 
            this.rbShowDiff.AutoSize = true;
            this.rbShowDiff.Location = new System.Drawing.Point(11, 42);
            this.rbShowDiff.Name = "rbShowDiff";
            this.rbShowDiff.Size = new System.Drawing.Size(96, 17);
            this.rbShowDiff.TabIndex = 1;
            this.rbShowDiff.Text = "&Show changes";
            this.rbShowDiff.UseVisualStyleBackColor = true;
            // 
            // rbOpenFile
            // 
            this.rbOpenFile.AutoSize = true;
            this.rbOpenFile.Checked = true;
            this.rbOpenFile.Location = new System.Drawing.Point(11, 19);
            this.rbOpenFile.Name = "rbOpenFile";
            this.rbOpenFile.Size = new System.Drawing.Size(67, 17);
            this.rbOpenFile.TabIndex = 0;
            this.rbOpenFile.TabStop = true;
            this.rbOpenFile.Text = "&Open file";
            this.rbOpenFile.UseVisualStyleBackColor = true;
            // 
            // PendingChangesOptionsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpPendingChanges);
            this.Name = "PendingChangesOptionsPage";
            this.Size = new System.Drawing.Size(400, 288);
            this.grpPendingChanges.ResumeLayout(false);
            this.grpPendingChanges.PerformLayout();
            this.ResumeLayout(false);
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
