/*
 * Shows a fixed dialog where two radio buttons pick a StatusIconsStyle and an embedded
 * StatusIconsPreview shows the matching icons. The caller passes both icon sets to the
 * constructor, may set StatusIconsStyle before showing the form, and reads it back after OK. Each
 * change to either radio button, and each set of the property, sends the currently checked style
 * to the preview.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace UserInterface
{
	public class OptionsDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.RadioButton rbTrafficLights;
		private StatusIconsPreview statusIconsPreview;
		private System.Windows.Forms.RadioButton rbHighContrast;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Both arrays go straight to the preview, which reads indexes 0 to 2 of one of them
		/// whenever a style is shown, so each needs at least three icons.
		/// </summary>
		public OptionsDialog(Icon[] trafficLightsIcons, Icon[] highConstrastIcons)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.statusIconsPreview.SetIcons(trafficLightsIcons, highConstrastIcons);
		}
		
		public StatusIconsStyle StatusIconsStyle 
		{
			get 
			{
				return this.GetSelectedIconsStyle();
			}
			set 
			{
				this.SelectIconsStyle(value); 
			}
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.rbTrafficLights = new RadioButton();
			this.rbHighContrast = new RadioButton();
			this.btnCancel = new Button();
			this.btnOk = new Button();
			this.statusIconsPreview = new StatusIconsPreview();
			this.SuspendLayout();
			// 
			// rbTrafficLights
			// 
			this.rbTrafficLights.Checked = true;
			this.rbTrafficLights.Location = new Point(16, 16);
			this.rbTrafficLights.Name = "rbTrafficLights";
			this.rbTrafficLights.Size = new Size(176, 24);
			this.rbTrafficLights.TabIndex = 0;
			this.rbTrafficLights.TabStop = true;
			this.rbTrafficLights.Text = "Use traffic lights status icons";
			this.rbTrafficLights.CheckedChanged += new System.EventHandler(this.OnIconsStyleChanged);
			// 
			// rbHighContrast
			// 
			this.rbHighContrast.Location = new Point(16, 40);
			this.rbHighContrast.Name = "rbHighContrast";
			this.rbHighContrast.Size = new Size(176, 24);
			this.rbHighContrast.TabIndex = 0;
			this.rbHighContrast.Text = "Use high-contrast status icons";
			this.rbHighContrast.CheckedChanged += new System.EventHandler(this.OnIconsStyleChanged);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new Point(262, 112);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			// 
			// btnOk
			// 
			this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new Point(174, 112);
			this.btnOk.Name = "btnOk";
			this.btnOk.TabIndex = 4;
			this.btnOk.Text = "OK";
			// 
			// statusIconsPreview
			// 
			this.statusIconsPreview.Location = new Point(192, 16);
			this.statusIconsPreview.Name = "statusIconsPreview";
			this.statusIconsPreview.Size = new Size(140, 54);
			this.statusIconsPreview.TabIndex = 6;
			// 
			// OptionsDialog
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(346, 144);
			this.Controls.Add(this.statusIconsPreview);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.rbTrafficLights);
			this.Controls.Add(this.rbHighContrast);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionsDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "PriveLix Options";
			this.ResumeLayout(false);
		}
		
		#endregion
		
		/// <summary>
		/// Reads the radio buttons rather than a stored field, and falls back to TrafficLights if
		/// neither is checked.
		/// </summary>
		private StatusIconsStyle GetSelectedIconsStyle() 
		{
			if ( rbTrafficLights.Checked ) 
			{ 
				return StatusIconsStyle.TrafficLights; 
			}
			if ( rbHighContrast.Checked ) 
			{ 
				return StatusIconsStyle.HighContrast; 
			}
			
			return StatusIconsStyle.TrafficLights;
		}

		/// <summary>
		/// A value outside the two cases selects nothing, and the preview is then refreshed from
		/// whichever button is actually checked, not from the argument.
		/// </summary>
		private void SelectIconsStyle(StatusIconsStyle iconsStyle) 
		{
			switch(iconsStyle)
			{
				case StatusIconsStyle.TrafficLights:
					this.rbTrafficLights.Checked = true;
					break;
				case StatusIconsStyle.HighContrast:
					this.rbHighContrast.Checked = true;
					break;
			} 
			
			this.statusIconsPreview.SetIconsStyle(this.GetSelectedIconsStyle());
		}

		private void OnIconsStyleChanged(object sender, System.EventArgs e)
		{
			this.statusIconsPreview.SetIconsStyle(this.GetSelectedIconsStyle());
		}

	}  // class OptionsDialog

}  // namespace UserInterface
