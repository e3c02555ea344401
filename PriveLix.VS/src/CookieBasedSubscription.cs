using System;

namespace PriveLix.VS
{
    /// <summary>
    /// A subscription made through an Advise method that hands back a cookie, and ended by passing
    /// the cookie to the matching Unadvise method.
    /// </summary>
    internal class CookieBasedSubscription : SubscriptionImplBase
    {
        public delegate int AdviseMethod<TSink>(TSink sink, out uint cookie);

        private readonly Func<uint, int> unadvise;
        private readonly uint cookie;

        private CookieBasedSubscription(uint cookie, Func<uint, int> unadvise)
        {
            this.cookie = cookie;
            this.unadvise = unadvise;
        }

        public static ISubscription Create<TSink>(TSink sink, AdviseMethod<TSink> advise, Func<uint, int> unadvise)
        {
            Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(advise(sink, out uint cookie));
            return new CookieBasedSubscription(cookie, unadvise);
        }

        protected override void DoUnsubscribe()
        {
            Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(unadvise(cookie));
        }
    }
}
