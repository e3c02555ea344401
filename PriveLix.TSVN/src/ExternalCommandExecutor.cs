/*
 * Starts the executable given to the constructor with a caller-supplied argument string, either
 * returning at once or blocking until that process exits.
 */
namespace PriveLix.TSVN {
    using System.Windows.Forms;
    using System.Diagnostics;

    public class ExternalCommandExecutor : IExternalCommandExecutor {
        private string exePath;

        public ExternalCommandExecutor(string exePath) {
            this.exePath = exePath;
        }

        public void Run(string argument) {
            // Disposing releases only the handle; the started program keeps running.
            using (Process process = Process.Start(this.exePath, argument)) {
            }
        }

        public void RunSync(string argument) {
            using (Process testProcess = Process.Start(this.exePath, argument)) {
                testProcess.WaitForExit();
            }
        }
    }

}
