/*
 * Delegate that takes a realm, initial credentials and cancellation token, and returns
 * credentials.
 */
using System.Threading;

namespace PriveLix.Subversion
{
	public delegate SimpleCredentials SimpleAuthCallback(string realm, SimpleCredentials initialCreds, CancellationToken cancellationToken);
}
