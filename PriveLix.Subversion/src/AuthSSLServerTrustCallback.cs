/*
 * Delegate type: given a realm, server certificate info and initial credentials, it returns trust
 * credentials.
 */
using System.Threading;

namespace PriveLix.Subversion
{
	public delegate SSLServerTrustCredentials AuthSSLServerTrustCallback(string realm, SSLServerCertInfo certInfo, SSLServerTrustCredentials initialCreds, CancellationToken cancellationToken);
}
