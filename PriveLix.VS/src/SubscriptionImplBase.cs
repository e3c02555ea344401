namespace PriveLix.VS
{
    /// <summary>
    /// Ends the subscription once, however often Unsubscribe or Dispose is called.
    /// </summary>
    public abstract class SubscriptionImplBase : ISubscription
    {
        private bool unsubscribed;

        public void Unsubscribe()
        {
            if (unsubscribed)
                return;
            unsubscribed = true;
            DoUnsubscribe();
        }

        public void Dispose()
        {
            Unsubscribe();
        }

        protected abstract void DoUnsubscribe();
    }
}
