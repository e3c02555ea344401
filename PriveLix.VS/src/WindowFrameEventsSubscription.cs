/*
 * Registers the event sink with the shell at construction and keeps the cookie it returns.
 * Unsubscribing passes that cookie back to remove the registration.
 */
using Microsoft.VisualStudio.Shell.Interop;

namespace PriveLix.VS
{
    internal class WindowFrameEventsSubscription : SubscriptionImplBase
    {
        private readonly IVsUIShell7 vsUiShell7;
        private readonly uint cookie;

        public WindowFrameEventsSubscription(IVsUIShell7 vsUiShell7, IVsWindowFrameEvents eventSink)
        {
            this.vsUiShell7 = vsUiShell7;
            cookie = vsUiShell7.AdviseWindowFrameEvents(eventSink);
        }

        protected override void DoUnsubscribe()
        {
            vsUiShell7.UnadviseWindowFrameEvents(cookie);
        }
    }
}
