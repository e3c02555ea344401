/*
 * Lets the user choose which jobs PriveLix does in its own windows rather than in TortoiseSVN
 * (update, diff, merge), and whether the command log is always shown. Each choice is one check
 * box, which holds the only state.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PriveLix.UI
{
    /// <summary>
    /// The four properties read and write the check boxes' Checked state directly, so a value set
    /// before the page is shown becomes the initial tick and is read back live. Nothing is copied
    /// or cached.
    /// </summary>
    public class BuiltInUserInterfaceOptionsPage : BaseOptionsPage
    {
        private GroupBox grpBuiltIn;
        private CheckBox chkInternalUpdate;
        private CheckBox chkInternalDiff;
        private CheckBox chkInternalMerge;
        private CheckBox chkAlwaysShowCommandLog;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private Container components = null;

        /// <summary>
        /// InitializeComponent must run before any property is used, because every property
        /// dereferences a check box that it creates.
        /// </summary>
        public BuiltInUserInterfaceOptionsPage()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        public bool InternalUpdateEnabled
        {
            get { return chkInternalUpdate.Checked; }
            set { chkInternalUpdate.Checked = value; }
        }

        public bool InternalDiffEnabled
        {
            get { return chkInternalDiff.Checked; }
            set { chkInternalDiff.Checked = value; }
        }

        public bool InternalMergeEnabled
        {
            get { return chkInternalMerge.Checked; }
            set { chkInternalMerge.Checked = value; }
        }

        public bool AlwaysShowCommandLog
        {
            get { return chkAlwaysShowCommandLog.Checked; }
            set { chkAlwaysShowCommandLog.Checked = value; }
        }

        /// <summary>
        /// Update, Diff and Merge sit inside the group box, 23 pixels apart at y 19, 42 and 65. The
        /// command log box sits on the page itself at y 107, just below the 94-pixel group that
        /// starts at y 3.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpBuiltIn = new System.Windows.Forms.GroupBox();
            this.chkInternalUpdate = new System.Windows.Forms.CheckBox();
            this.chkInternalDiff = new System.Windows.Forms.CheckBox();
            this.chkInternalMerge = new System.Windows.Forms.CheckBox();
            this.chkAlwaysShowCommandLog = new System.Windows.Forms.CheckBox();
            this.grpBuiltIn.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpBuiltIn
            // 
            this.grpBuiltIn.Controls.Add(this.chkInternalUpdate);
            this.grpBuiltIn.Controls.Add(this.chkInternalDiff);
            this.grpBuiltIn.Controls.Add(this.chkInternalMerge);
            this.grpBuiltIn.Location = new System.Drawing.Point(0, 3);
            this.grpBuiltIn.Name = "grpBuiltIn";
            this.grpBuiltIn.Size = new System.Drawing.Size(395, 94);
            this.grpBuiltIn.TabIndex = 0;
            this.grpBuiltIn.TabStop = false;
            this.grpBuiltIn.Text = "Use Built-in User Interface for";
            // 
            // chkInternalUpdate
            // 
            this.chkInternalUpdate.AutoSize = true;
            this.chkInternalUpdate.Location = new System.Drawing.Point(11, 19);
            this.chkInternalUpdate.Name = "chkInternalUpdate";
            this.chkInternalUpdate.TabIndex = 0;
            this.chkInternalUpdate.Text = "&Update";
            this.chkInternalUpdate.UseVisualStyleBackColor = true;
            // 
            // chkInternalDiff
            // 
            this.chkInternalDiff.AutoSize = true;
            this.chkInternalDiff.Location = new System.Drawing.Point(11, 42);
            this.chkInternalDiff.Name = "chkInternalDiff";
            this.chkInternalDiff.TabIndex = 1;
            this.chkInternalDiff.Text = "&Diff";
            this.chkInternalDiff.UseVisualStyleBackColor = true;
            // 
            // chkInternalMerge
            // 
            this.chkInternalMerge.AutoSize = true;
            this.chkInternalMerge.Location = new System.Drawing.Point(11, 65);
            this.chkInternalMerge.Name = "chkInternalMerge";
            this.chkInternalMerge.TabIndex = 2;
            this.chkInternalMerge.Text = "&Merge";
            this.chkInternalMerge.UseVisualStyleBackColor = true;
            // 
            // chkAlwaysShowCommandLog
            // 
            this.chkAlwaysShowCommandLog.AutoSize = true;
            this.chkAlwaysShowCommandLog.Location = new System.Drawing.Point(0, 107);
            this.chkAlwaysShowCommandLog.Name = "chkAlwaysShowCommandLog";
            this.chkAlwaysShowCommandLog.TabIndex = 1;
            this.chkAlwaysShowCommandLog.Text = "Always show the command &log";
            this.chkAlwaysShowCommandLog.UseVisualStyleBackColor = true;
            // 
            // BuiltInUserInterfaceOptionsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpBuiltIn);
            this.Controls.Add(this.chkAlwaysShowCommandLog);
            this.Name = "BuiltInUserInterfaceOptionsPage";
            this.Size = new System.Drawing.Size(400, 288);
            this.grpBuiltIn.ResumeLayout(false);
            this.grpBuiltIn.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer container is released only on an explicit dispose when it is non-null.
			// base.Dispose runs on both paths.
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
