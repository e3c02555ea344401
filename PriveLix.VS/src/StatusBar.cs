/*
 * Sends status text to the IDE status bar through IStatusBar.
 */
using SD = System.Diagnostics;

using Microsoft.VisualStudio.Shell.Interop;

using PriveLix.VS.Interface;

namespace PriveLix.VS {
    public class StatusBar : IStatusBar {
        private readonly IVsStatusbar vsStatusBar;

        public StatusBar(IVsStatusbar vsStatusBar) {
            this.vsStatusBar = vsStatusBar;
        }

        /// <summary>
        /// Forwards the text unchanged and ignores the returned result.
        /// </summary>
        public void SetText(string text) {
            this.vsStatusBar.SetText(text);
        }
    }
}
