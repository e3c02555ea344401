/*
 * Thin wrapper over the shell's selection monitor that turns failed HRESULTs into exceptions. Get
 * a context's cookie from its GUID first, then pass that cookie to IsCmdUIContextActive.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace PriveLix.VS
{
    public class VsMonitorSelection
    {
        private readonly IVsMonitorSelection monitorSelection;

        public VsMonitorSelection(IVsMonitorSelection monitorSelection)
        {
            this.monitorSelection = monitorSelection;
        }

        public uint GetCmdUIContextCookie(Guid guid)
        {
            uint cookie;
            int res = monitorSelection.GetCmdUIContextCookie(ref guid, out cookie);
            ErrorHandler.ThrowOnFailure(res);

            return cookie;
        }

        public bool IsCmdUIContextActive(uint cookie)
        {
            int isVisible;
            int res = monitorSelection.IsCmdUIContextActive(cookie, out isVisible);
            ErrorHandler.ThrowOnFailure(res);

            // The shell reports activity as an integer flag; any nonzero value means active.
            return isVisible != 0;
        }

    }
}
