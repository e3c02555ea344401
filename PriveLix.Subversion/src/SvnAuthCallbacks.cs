/*
 * Positional record bundling the simple-credentials and SSL-server-trust callbacks, which
 * SvnClientExtensions.WithAuthCallbacks subscribes and unsubscribes together.
 */
namespace PriveLix.Subversion
{
    public record SvnAuthCallbacks(SimpleAuthCallback SimpleAuth, AuthSSLServerTrustCallback AuthSSLServerTrust)
    {
        public void Deconstruct(out SimpleAuthCallback SimpleAuth, out AuthSSLServerTrustCallback AuthSSLServerTrust)
        {
            SimpleAuth = this.SimpleAuth;
            AuthSSLServerTrust = this.AuthSSLServerTrust;
        }
    }
}
