/*
 * Switches one command UI context on or off through the selection monitor, using a cookie resolved
 * once in the constructor from a fixed GUID.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.VSIP;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
  public class UIContextManager : IUIContextManager
  {
    private static Guid subsystemsConnectedGuid = new Guid("B0EF6201-D709-4533-8F30-FA8C06FEBD9A");

    private IVsMonitorSelection monitorSelection = null;
    private uint subsystemsConnectedCookie = 0;

    public UIContextManager(IVsMonitorSelection monitorSelection)
    {
      this.monitorSelection = monitorSelection;

      // A failed cookie lookup throws, so no instance exists without a valid cookie.
      int result = monitorSelection.GetCmdUIContextCookie(ref subsystemsConnectedGuid, out subsystemsConnectedCookie);
      NativeMethods.ThrowOnFailure(result);
    }

    public void SetUIContext(UIContext ctx, bool active)
    {
      int result;

      // Other UIContext values fall through and are ignored.
      switch (ctx)
      {
        case UIContext.VersionControlSubsystemsConnected:
          result = monitorSelection.SetCmdUIContext(subsystemsConnectedCookie, (active) ? 1 : 0);
          NativeMethods.ThrowOnFailure(result);
          break;
      }

    }
  }
}
