using System;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.VSIP;

namespace PriveLix.VS
{
    /// <summary>
    /// Helper utility for hooking up native windows with our dialogs.
    /// </summary>
    public class MainWindow : IWin32Window
    {
        private readonly IVsUIShell uiShell;

        public MainWindow(IVsUIShell uiShell)
        {
            this.uiShell = uiShell;
        }

        #region IWin32Window Members

        /// <summary>
        /// Gets the handle to the window represented by the implementer.
        /// </summary>
        /// <returns>A handle to the window represented by the implementer.</returns>
        public IntPtr Handle
        {
            get
            {
                IntPtr parentHwnd;
                int retval = uiShell.GetDialogOwnerHwnd(out parentHwnd);
                NativeMethods.ThrowOnFailure(retval);
                return parentHwnd;
            }
        }

        #endregion
    }
}
