/*
 * Adds an extension that advises a sink on a COM connection point and returns the resulting
 * subscription as an ISubscription.
 */
using Microsoft.VisualStudio.OLE.Interop;

namespace PriveLix.VS
{
    static class ConnectionPointExtensions
    {
        public static ISubscription Subscribe(this IConnectionPoint connectionPoint, object pUnkSink)
        {
            return new ConnectionPointSubscription(connectionPoint, pUnkSink);
        }
    }
}
