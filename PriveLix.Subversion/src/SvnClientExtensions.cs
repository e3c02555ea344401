/*
 * Extension methods that subscribe callbacks to an SvnClient's events and return an IDisposable
 * whose disposal unsubscribes them, so a using block bounds the subscription. Each method returns
 * null for a null argument, and a using statement accepts a null resource and skips disposal, so
 * optional callbacks can be passed straight through. Each private subscription class keeps the
 * client and the exact delegates it added, so Dispose removes those same delegates, and a disposed
 * flag makes later Dispose calls do nothing.
 */
using System;

namespace PriveLix.Subversion
{
    public static class SvnClientExtensions
    {
        public static IDisposable WithAuthCallbacks(this SvnClient client, SvnAuthCallbacks callbacks)
        {
            // Only a null bundle is skipped; a non-null bundle is subscribed as is, whatever its
            // members hold.
            if (callbacks != null)
                return new SvnAuthCallbacksSubscription(client, callbacks);
            return null;
        }

        public static IDisposable WithItemOperationCallback(this SvnClient client, ItemOperationCallback callback)
        {
            if (callback != null)
                return new SvnItemOperationCallbackSubscription(client, callback);
            return null;
        }

        public static IDisposable WithProgressCallback(this SvnClient client, ProgressCallback callback)
        {
            if (callback != null)
                return new SvnProgressCallbackSubscription(client, callback);
            return null;
        }

        private sealed class SvnAuthCallbacksSubscription : IDisposable
        {
            private readonly SvnClient client;
            private readonly SvnAuthCallbacks callbacks;
            private bool disposed;

            public SvnAuthCallbacksSubscription(SvnClient client, SvnAuthCallbacks callbacks)
            {
                this.client = client;
                this.callbacks = callbacks;

                // Both members are added on construction and removed together in Dispose, using
                // the stored record so the same delegate instances are removed.
                client.SimpleAuth += callbacks.SimpleAuth;
                client.AuthSSLServerTrust += callbacks.AuthSSLServerTrust;
            }

            public void Dispose()
            {
                // Without the flag, a repeated Dispose could remove a matching delegate that was
                // subscribed elsewhere as well.
                if (!disposed)
                {
                    client.SimpleAuth -= callbacks.SimpleAuth;
                    client.AuthSSLServerTrust -= callbacks.AuthSSLServerTrust;
                    disposed = true;
                }
            }
        }

        private sealed class SvnItemOperationCallbackSubscription : IDisposable
        {
            private readonly SvnClient client;
            private readonly ItemOperationCallback callback;
            private bool disposed;

            public SvnItemOperationCallbackSubscription(SvnClient client, ItemOperationCallback callback)
            {
                this.client = client;
                this.callback = callback;

                client.ItemOperation += callback;
            }

            public void Dispose()
            {
                if (!disposed)
                {
                    // Uses the stored delegate, so the removal matches exactly what the
                    // constructor added.
                    client.ItemOperation -= callback;
                    disposed = true;
                }
            }
        }

        private sealed class SvnProgressCallbackSubscription : IDisposable
        {
            private readonly SvnClient client;
            private readonly ProgressCallback callback;
            private bool disposed;

            public SvnProgressCallbackSubscription(SvnClient client, ProgressCallback callback)
            {
                this.client = client;
                this.callback = callback;

                client.Progress += callback;
            }

            public void Dispose()
            {
                if (!disposed)
                {
                    client.Progress -= callback;
                    disposed = true;
                }
            }
        }
    }
}
