/*
 * Immutable outcome of a commit: the new revision number, any post-commit hook error text, and any
 * exception raised while processing the commit afterwards.
 */
using System;

namespace PriveLix.Subversion
{
    public sealed record CommitResult
    {
        public int Revision { get; }
        public string PostCommitHookError { get; }
        public Exception PostProcessException { get; }

        public CommitResult(int revision, string postCommitHookError, Exception postProcessException)
        {
            Revision = revision;
            PostCommitHookError = postCommitHookError;
            PostProcessException = postProcessException;
        }
    }
}
