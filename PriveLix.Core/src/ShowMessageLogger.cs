/*
 * Sends messages to the user either as a modal error box titled "PriveLix" or as a line in the
 * output window, which is then brought to the front.
 */
namespace PriveLix.Core {
    using System;
    using PriveLix.VS.Interface;
    using PriveLix.Utils;

    public class ShowMessageLogger : IShowMessageLogger {
        private readonly IOutputWindow outputWindow;

        public ShowMessageLogger(IOutputWindow outputWindow) {
            this.outputWindow = outputWindow;
        }

        public void ShowMessage(string message) {
            System.Windows.Forms.MessageBox.Show(message, "PriveLix", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }

        public void LogOutput(string message) {
            // The message is logged before the window write, so it is recorded even if that write
            // fails.
            Log.Info("Output: {0}", message);
            // A write or activation failure is reported through Log instead of reaching the
            // caller.
            try {
                this.outputWindow.Write(message + "\n");
                this.outputWindow.Activate(true, ActivateWindow.Output);
            } catch (Exception e) {
                Log.ReportException(new Exception("Cannot write message to output window.", e));
            }
        }
    }
}
