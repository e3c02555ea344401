/*
 * Wraps one connection-point advise. The constructor registers the sink and keeps the returned
 * cookie, and unsubscribing passes that same cookie back to Unadvise.
 */
using Microsoft.VisualStudio.OLE.Interop;

namespace PriveLix.VS
{
    class ConnectionPointSubscription : SubscriptionImplBase
    {
        readonly IConnectionPoint connectionPoint;
        readonly uint cookie;

        public ConnectionPointSubscription(IConnectionPoint connectionPoint, object pUnkSink)
        {
            this.connectionPoint = connectionPoint;
            this.connectionPoint.Advise(pUnkSink, out this.cookie);
        }

        protected override void DoUnsubscribe()
        {
            this.connectionPoint.Unadvise(this.cookie);
        }
    }
}
