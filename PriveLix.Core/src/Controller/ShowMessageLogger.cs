/*
 * Implements ILogger using string.Format. ShowMessage opens a modal box with the product name as
 * its caption and a stop icon, and LogOutput passes the text to Visual Studio's output.
 */
using System;
using System.Windows.Forms;
using PriveLix.Core;
using VisualStudioIntegration;

namespace Controller
{
	/// <summary>
	/// Логгер, выводящий информацию с помощью MessageBox.
	/// </summary>
	public class ShowMessageLogger : ILogger
	{
		private IVisualStudio visualStudio;

		public ShowMessageLogger(IVisualStudio visualStudio)
		{
			this.visualStudio = visualStudio;
		}

		public void ShowMessage(string message, params Object[] args)
		{
			string buf = string.Format(message, args);
			MessageBox.Show(buf, Constants.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
		}

		public void LogOutput(string message, params Object[] args)
		{
			string buf = string.Format(message, args);
			visualStudio.LogOutput(buf);
		}
	}
}
