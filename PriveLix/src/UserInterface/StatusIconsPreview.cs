/*
 * Lays three small picture boxes over a sample image and swaps their images between two icon sets.
 * SetIcons stores both sets and must come before SetIconsStyle, which indexes the chosen array.
 * Until SetIconsStyle runs, the boxes show images taken from the control's resources.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PriveLix.UI
{
	public class StatusIconsPreview : System.Windows.Forms.UserControl
	{
		private PictureBox picSample;
		private Icon[] trafficLightsIcons;
		private PictureBox picStatusNormal;
		private PictureBox picStatusModified;
		private PictureBox picStatusConflicted;
		private Icon[] highConstrastIcons;
		
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public StatusIconsPreview()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(StatusIconsPreview));
			this.picStatusNormal = new PictureBox();
			this.picStatusModified = new PictureBox();
			this.picStatusConflicted = new PictureBox();
			this.picSample = new PictureBox();
			this.SuspendLayout();
			// 
			// picStatusNormal
			// 
			this.picStatusNormal.BackColor = Color.White;
			this.picStatusNormal.Image = ((Image)(resources.GetObject("picStatusNormal.Image")));
			this.picStatusNormal.Location = new Point(19, 35);
			this.picStatusNormal.Name = "picStatusNormal";
			this.picStatusNormal.Size = new Size(7, 16);
			this.picStatusNormal.SizeMode = PictureBoxSizeMode.CenterImage;
			this.picStatusNormal.TabIndex = 10;
			this.picStatusNormal.TabStop = false;
			// 
			// picStatusModified
			// 
			this.picStatusModified.BackColor = Color.White;
			this.picStatusModified.Image = ((Image)(resources.GetObject("picStatusModified.Image")));
			this.picStatusModified.Location = new Point(19, 19);
			this.picStatusModified.Name = "picStatusModified";
			this.picStatusModified.Size = new Size(7, 16);
			this.picStatusModified.SizeMode = PictureBoxSizeMode.CenterImage;
			this.picStatusModified.TabIndex = 11;
			this.picStatusModified.TabStop = false;
			// 
			// picStatusConflicted
			// 
			this.picStatusConflicted.BackColor = Color.White;
			this.picStatusConflicted.Image = ((Image)(resources.GetObject("picStatusConflicted.Image")));
			this.picStatusConflicted.Location = new Point(19, 3);
			this.picStatusConflicted.Name = "picStatusConflicted";
			this.picStatusConflicted.Size = new Size(7, 16);
			this.picStatusConflicted.SizeMode = PictureBoxSizeMode.CenterImage;
			this.picStatusConflicted.TabIndex = 9;
			this.picStatusConflicted.TabStop = false;
			// 
			// picSample
			// 
			this.picSample.BorderStyle = BorderStyle.Fixed3D;
			this.picSample.Image = ((Image)(resources.GetObject("picSample.Image")));
			this.picSample.Location = new Point(0, 0);
			this.picSample.Name = "picSample";
			this.picSample.Size = new Size(140, 54);
			this.picSample.TabIndex = 8;
			this.picSample.TabStop = false;
			// 
			// StatusIconsPreview
			// 
			this.Controls.Add(this.picStatusNormal);
			this.Controls.Add(this.picStatusModified);
			this.Controls.Add(this.picStatusConflicted);
			this.Controls.Add(this.picSample);
			this.Name = "StatusIconsPreview";
			this.Size = new Size(140, 54);
			this.ResumeLayout(false);
		}
		#endregion
		
		public void SetIcons(Icon[] trafficLightsIcons, Icon[] highConstrastIcons) 
		{
			this.trafficLightsIcons = trafficLightsIcons;
			this.highConstrastIcons = highConstrastIcons;
		}
		
		/// <summary>
		/// Any style other than TrafficLights takes the high-contrast set. Slots 0, 1 and 2 go to
		/// the normal, modified and conflicted boxes, which sit at y 35, 19 and 3.
		/// </summary>
		public void SetIconsStyle(StatusIconsStyle iconsStyle)
		{
			Icon[] icons = (iconsStyle == StatusIconsStyle.TrafficLights) ? this.trafficLightsIcons : this.highConstrastIcons;

			ReplaceImage(this.picStatusNormal, icons[0].ToBitmap());
			ReplaceImage(this.picStatusModified, icons[1].ToBitmap());
			ReplaceImage(this.picStatusConflicted, icons[2].ToBitmap());
		}

		private static void ReplaceImage(PictureBox box, Image image)
		{
			Image old = box.Image;
			box.Image = image;
			if (old != null)
			{
				old.Dispose();
			}
		}
		
	}  // class StatusIconsPreview

}  // namespace PriveLix.UI
