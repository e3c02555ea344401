/*
 * Ties optional callbacks to an SvnClient for the session's lifetime: the constructor subscribes
 * each non-null callback to its matching client event, and Dispose unsubscribes the same ones.
 * Unlike the SvnClientExtensions helpers, all four callbacks live in one object and null arguments
 * are just skipped.
 */
using System;

namespace PriveLix.Subversion
{
    public sealed class SvnClientSession : IDisposable
    {
        private readonly SimpleAuthCallback simpleAuth;
        private readonly AuthSSLServerTrustCallback authSSLServerTrust;
        private readonly ItemOperationCallback itemOperation;
        private readonly ProgressCallback progress;

        public SvnClient Client { get; }

        public SvnClientSession(
            SvnClient client, 
            SimpleAuthCallback simpleAuth = null, 
            AuthSSLServerTrustCallback authSSLServerTrust = null, 
            ItemOperationCallback itemOperation = null, 
            ProgressCallback progress = null)
        {
            Client = client;

            // A field is set only for a callback that was supplied, and Dispose relies on a null
            // field to know there is nothing to remove.
            if (simpleAuth != null)
            {
                this.simpleAuth = simpleAuth;
                Client.SimpleAuth += simpleAuth;
            }

            if (authSSLServerTrust != null)
            {
                this.authSSLServerTrust = authSSLServerTrust;
                Client.AuthSSLServerTrust += authSSLServerTrust;
            }

            if (itemOperation != null)
            {
                this.itemOperation = itemOperation;
                Client.ItemOperation += itemOperation;
            }

            if (progress != null)
            {
                this.progress = progress;
                Client.Progress += progress;
            }
        }

        /// <summary>
        /// There is no disposed flag, so each call removes the stored delegates again.
        /// </summary>
        public void Dispose()
        {
            if (simpleAuth != null)
                Client.SimpleAuth -= simpleAuth;
            if (authSSLServerTrust != null)
                Client.AuthSSLServerTrust -= authSSLServerTrust;
            if (itemOperation != null)
                Client.ItemOperation -= itemOperation;
            if (progress != null)
                Client.Progress -= progress;
        }
    }
}
