/*
 * Reads shell properties by id, throwing on a failed HRESULT. The boxed result is cast to bool, so
 * a property holding another type throws InvalidCastException.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace PriveLix.VS
{
    internal static class VsShellHelpers
    {
        private static object GetVsShellProperty(IVsShell vsShell, __VSSPROPID propId)
        {
            object result;
            int hr = vsShell.GetProperty((int)propId, out result);
            ErrorHandler.ThrowOnFailure(hr);

            return result;
        }

        public static bool IsZombieMode(IVsShell vsShell)
        {
            return (bool)GetVsShellProperty(vsShell, __VSSPROPID.VSSPROPID_Zombie);
        }

        public static bool IsCommandLineMode(IVsShell vsShell)
        {
            return (bool)GetVsShellProperty(vsShell, __VSSPROPID.VSSPROPID_IsInCommandLineMode);
        }
    }
}
