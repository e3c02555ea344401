/*
 * Starts an executable with one argument string, either returning once it has started or blocking
 * until it exits.
 */
using System.Diagnostics;

namespace PriveLix.Utils {
    public class ExternalCommandExecutor : IExternalCommandExecutor {
        private readonly string exePath;

        public ExternalCommandExecutor(string exePath) {
            this.exePath = exePath;
        }

        public void Run(string argument) {
            // Only the Process object is disposed here; the started program keeps running.
            using (Process process = Process.Start(this.exePath, argument)) {
            }
        }

        public void RunSync(string argument) {
            using (Process process = Process.Start(this.exePath, argument)) {
                process.WaitForExit();
            }
        }
    }
}
