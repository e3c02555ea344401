/*
 * Bundles the outcome of a commit: the revision number, the error text from the post-commit hook
 * and an exception from post-processing. The constructor sets all three, and read-only getters
 * expose them.
 */
namespace ManagedSVN
{
    public class CommitResult
    {
        private int m_Revision;
        private string m_PostCommitHookError;
        private SvnException m_PostProcessException;

        /// <summary>
        /// Stores each argument as given, without checks, so either error value may be null.
        /// </summary>
        public CommitResult(int rev, string postCommitHookError, SvnException postProcessException)
        {
            m_Revision = rev;
            m_PostCommitHookError = postCommitHookError;
            m_PostProcessException = postProcessException;
        }

        public int Revision { get { return m_Revision; } }
        public string PostCommitHookError { get { return m_PostCommitHookError; } }
        public SvnException PostProcessException { get { return m_PostProcessException; } }
    }
}
