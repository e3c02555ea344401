/*
 * Final wizard page, showing a result message with a success or failure icon and, on request, a
 * read-only log box whose prompt label grows to fit its text while the box shifts down by the same
 * amount.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Reflection;
using PriveLix.Utils;

namespace PriveLix.Core
{
	public class FinishPage : BasePage, IWizardPage
	{
		private System.Windows.Forms.PictureBox picResult;
		private System.Windows.Forms.TextBox tbLog;
		private System.Windows.Forms.Label lblResult;
		private System.Windows.Forms.Label lblLogPrompt;

		private System.ComponentModel.Container components = null;

		public FinishPage()
		{
			TabStop = false;
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public string PageCaption
		{
			get { return "Finish"; }
		}

		public string PageDescription
		{
			get { return "Press Finish button to close the dialog."; }
		}

		public string NextButtonCaption
		{
			get { return "&Finish"; }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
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
			this.picResult = new System.Windows.Forms.PictureBox();
			this.tbLog = new System.Windows.Forms.TextBox();
			this.lblResult = new System.Windows.Forms.Label();
			this.lblLogPrompt = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// picResult
			// 
			this.picResult.Location = new System.Drawing.Point(8, 12);
			this.picResult.Name = "picResult";
			this.picResult.Size = new System.Drawing.Size(16, 16);
			this.picResult.TabIndex = 13;
			this.picResult.TabStop = false;
			// 
			// tbLog
			// 
			this.tbLog.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.tbLog.Location = new System.Drawing.Point(8, 64);
			this.tbLog.Multiline = true;
			this.tbLog.Name = "tbLog";
			this.tbLog.ReadOnly = true;
			this.tbLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbLog.Size = new System.Drawing.Size(464, 168);
			this.tbLog.TabIndex = 11;
			this.tbLog.TabStop = false;
			this.tbLog.Text = "";
			this.tbLog.Visible = false;
			this.tbLog.WordWrap = false;
			// 
			// lblResult
			// 
			this.lblResult.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.lblResult.Location = new System.Drawing.Point(32, 8);
			this.lblResult.Name = "lblResult";
			this.lblResult.Size = new System.Drawing.Size(440, 24);
			this.lblResult.TabIndex = 12;
			this.lblResult.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblLogPrompt
			// 
			this.lblLogPrompt.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.lblLogPrompt.Location = new System.Drawing.Point(8, 48);
			this.lblLogPrompt.Name = "lblLogPrompt";
			this.lblLogPrompt.Size = new System.Drawing.Size(464, 16);
			this.lblLogPrompt.TabIndex = 14;
			this.lblLogPrompt.Text = "Please examine log messages listed below:";
			this.lblLogPrompt.Visible = false;
			// 
			// FinishPage
			// 
			this.Controls.Add(this.lblLogPrompt);
			this.Controls.Add(this.picResult);
			this.Controls.Add(this.tbLog);
			this.Controls.Add(this.lblResult);
			this.Name = "FinishPage";
			this.Size = new System.Drawing.Size(480, 238);
			this.ResumeLayout(false);

		}
		#endregion

		public void SetResultStatus(string message, bool failed)
		{
			lblResult.Text = message;

			if ( failed )
				picResult.Image = LoadImage("PriveLix.Core.AddSolution.Resources.failed.png");
			else
				picResult.Image = LoadImage("PriveLix.Core.AddSolution.Resources.succeed.png");
		}

		/// <summary>
		/// The name must match an embedded resource in this assembly exactly, including its
		/// namespace prefix; the stream is handed to Image.FromStream.
		/// </summary>
		private Image LoadImage(string name)
		{
			Assembly myAssembly = Assembly.GetExecutingAssembly();
			
			Stream myStream = myAssembly.GetManifestResourceStream(name);
			
			return Image.FromStream(myStream);
		}

		public void ShowResultLogs(string prompt, string[] messages)
		{
			tbLog.Visible = true;

			lblLogPrompt.Visible = true;
			lblLogPrompt.Text = prompt;
			// The box keeps its bottom edge: it moves down and shrinks by the label's added
			// height.
			int diff = AdjustLabelHeight();
			tbLog.Top += diff;
			tbLog.Height -= diff;

			// A single message is word-wrapped with only a vertical scrollbar; several messages
			// keep horizontal scrolling without wrapping.
			if ( messages.Length == 1 )
			{
				tbLog.ScrollBars = ScrollBars.Vertical;
				tbLog.WordWrap = true;
			}

			StringBuilder log = new StringBuilder();
			foreach( string message in messages )
			{
				log.Append(message);
				log.Append("\r\n");
			}
			tbLog.Text = log.ToString();
		}

		private int AdjustLabelHeight()
		{
			if ( lblLogPrompt.PreferredWidth <= lblLogPrompt.Width )
				return 0;

			// Rounds the ratio of preferred to actual width up to whole lines. Example: preferred
			// 1000 and width 464 give 2 with remainder 72, so 3 lines; a 16-pixel label becomes 48
			// and 32 is returned.
			int newLines = lblLogPrompt.PreferredWidth / lblLogPrompt.Width;
			if ( (lblLogPrompt.PreferredWidth % lblLogPrompt.Width) > 0 )
				newLines ++;

			int oldHeight = lblLogPrompt.Height;
			lblLogPrompt.Height = (lblLogPrompt.Height * newLines);

			return (lblLogPrompt.Height - oldHeight);
		}
	}
}
