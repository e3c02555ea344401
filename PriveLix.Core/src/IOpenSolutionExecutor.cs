/*
 * Declares working copy root preparation, checkout of a repository URL into that root with a
 * logger, cancellation and solution search. Subversion authentication and item callbacks are
 * exposed as events.
 */
using ManagedSVN;

namespace PriveLix.Core
{
    public interface IOpenSolutionExecutor
    {
        void PrepareWcRoot(string wcRoot, ILogger loggerProxy);
        void DoCheckout(string repositoryURL, string wcRoot, ILogger loggerProxy);
        void CancelCheckout();

        string[] FindSolutions(string wcRoot);

        event AuthSSLServerTrustCallback AuthSSLServerTrust;        
        event SimpleAuthCallback SimpleAuth;
        event ItemOperationCallback ItemOperation;
    }
}
