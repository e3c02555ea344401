/*
 * Lets the user choose the status icon style through two radio buttons in one group box. As in
 * PendingChangesOptionsPage, the radio buttons hold the only state, and traffic lights are
 * checked when the page is built.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PriveLix.UI
{
    public class StatusIconsOptionsPage : BaseOptionsPage
    {
        private GroupBox grpStatusIcons;
        private RadioButton rbTrafficLights;
        private RadioButton rbHighContrast;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private Container components = null;

        public StatusIconsOptionsPage()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// If neither button is checked, the getter reports TrafficLights, so it only ever returns
        /// one of the two styles.
        /// </summary>
        public StatusIconsStyle StatusIconsStyle
        {
            get { return rbHighContrast.Checked ? StatusIconsStyle.HighContrast : StatusIconsStyle.TrafficLights; }
            set
            {
                // Both buttons sit in grpStatusIcons, so checking one unchecks the other. A value
                // outside the two cases leaves the current selection unchanged, and the getter
                // then keeps returning the earlier choice.
                switch (value)
                {
                    case StatusIconsStyle.TrafficLights:
                        rbTrafficLights.Checked = true;
                        break;
                    case StatusIconsStyle.HighContrast:
                        rbHighContrast.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// The ampersands in the button texts make T and H the keyboard mnemonics.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpStatusIcons = new System.Windows.Forms.GroupBox();
            this.rbTrafficLights = new System.Windows.Forms.RadioButton();
            this.rbHighContrast = new System.Windows.Forms.RadioButton();
            this.grpStatusIcons.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpStatusIcons
            // 
            this.grpStatusIcons.Controls.Add(this.rbTrafficLights);
            this.grpStatusIcons.Controls.Add(this.rbHighContrast);
            this.grpStatusIcons.Location = new System.Drawing.Point(0, 3);
            this.grpStatusIcons.Name = "grpStatusIcons";
            this.grpStatusIcons.Size = new System.Drawing.Size(395, 71);
            this.grpStatusIcons.TabIndex = 0;
            this.grpStatusIcons.TabStop = false;
            this.grpStatusIcons.Text = "Status Icons";
            // 
            // rbTrafficLights
            // 
            this.rbTrafficLights.AutoSize = true;
            this.rbTrafficLights.Checked = true;
            this.rbTrafficLights.Location = new System.Drawing.Point(11, 19);
            this.rbTrafficLights.Name = "rbTrafficLights";
            this.rbTrafficLights.TabIndex = 0;
            this.rbTrafficLights.TabStop = true;
            this.rbTrafficLights.Text = "Use &traffic lights status icons";
            this.rbTrafficLights.UseVisualStyleBackColor = true;
            // 
            // rbHighContrast
            // 
            this.rbHighContrast.AutoSize = true;
            this.rbHighContrast.Location = new System.Drawing.Point(11, 42);
            this.rbHighContrast.Name = "rbHighContrast";
            this.rbHighContrast.TabIndex = 1;
            this.rbHighContrast.Text = "Use &high-contrast status icons";
            this.rbHighContrast.UseVisualStyleBackColor = true;
            // 
            // StatusIconsOptionsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpStatusIcons);
            this.Name = "StatusIconsOptionsPage";
            this.Size = new System.Drawing.Size(400, 288);
            this.grpStatusIcons.ResumeLayout(false);
            this.grpStatusIcons.PerformLayout();
            this.ResumeLayout(false);
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components container is disposed only on an explicit Dispose, but base.Dispose
			// runs in every case.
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
