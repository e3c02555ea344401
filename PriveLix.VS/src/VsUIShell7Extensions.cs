/*
 * Registers a window-frame event sink and returns a subscription that undoes the registration.
 */
using Microsoft.VisualStudio.Shell.Interop;

namespace PriveLix.VS
{
    internal static class VsUIShell7Extensions
    {
        public static ISubscription SubscribeWindowFrameEvents(this IVsUIShell7 shell, IVsWindowFrameEvents eventSink)
        {
            return new WindowFrameEventsSubscription(shell, eventSink);
        }
    }
}
