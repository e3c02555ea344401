/*
 * Declares the public enums and callback delegates of the client API: node kinds, notification
 * actions and states, SSL certificate failure flags, and callbacks for log messages, status,
 * progress, item notifications and simple credentials. Apart from SSLAuthFailures, the enums take
 * implicit values counted from 0 in declaration order.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace ManagedSVN
{
    /// <summary>
    /// None is 0, File 1, Dir 2 and Unknown 3, by declaration order.
    /// </summary>
    public enum SvnNodeKind
    {
        None,
        File,
        Dir,
        Unknown
    }

    /// <summary>
    /// Values follow declaration order, with Add as 0 and Copy as 1, so inserting or moving a
    /// member renumbers every member after it.
    /// </summary>
    public enum NotifyAction
    {
        Add,
        Copy,
        Delete,
        Restore,
        Revert,
        FailedRevert,
        Resolved,
        Skip,
        UpdateDelete,
        UpdateAdd,
        UpdateUpdate,
        UpdateCompleted,
        UpdateExternal,
        StatusCompleted,
        StatusExternal,
        CommitModified,
        CommitAdded,
        CommitDeleted,
        CommitReplaced,
        CommitPostfixTxdelta,
        BlameRevision,
        Locked,
        Unlocked,
        FailedLock,
        FailedUnlock,
        NotifyExists,
        NotifyChangelistSet,
        NotifyChangelistClear,
        NotifyChangelistMoved,
        NotifyMergeBegin,
        NotifyForeignMergeBegin,
        NotifyUpdateReplace,
        PropertyAdded,
        PropertyModified,
        PropertyDeleted,
        PropertyDeleted_nonexistent,
        RevpropSet,
        RevpropDeleted,
        MergeCompleted,
        TreeConflict,
        FailedExternal,
        UpdateStarted,
        UpdateSkipObstruction,
        UpdateSkipWorkingOnly,
        UpdateSkipAccessDenied,
        UpdateExternalRemoved,
        UpdateShadowedAdd,
        UpdateShadowedUpdate,
        UpdateShadowedDelete,
        MergeRecordInfo,
        UpgradedPath,
        MergeRecordInfo_begin,
        MergeElideInfo,
        Patch,
        PatchAppliedHunk,
        PatchRejectedHunk,
        PatchHunkAlreadyApplied,
        CommitCopied,
        CommitCopiedReplaced,
        UrlRedirect,
        PathNonexistent,
        Exclude,
        FailedConflict,
        FailedMissing,
        FailedOutOfDate,
        FailedNoParent,
        FailedLocked,
        FailedForbiddenByServer,
        SkipConflicted,
        UpdateBrokenLock,
        FailedObstruction,
        ConflictResolverStarting,
        ConflictResolverDone,
        LeftLocalModifications,
        ForeignCopyBegin,
        MoveBroken,
        CleanupExternal,
        FailedRequiresTarget,
        InfoExternal,
        CommitFinalizing,
        ResolvedText,
        ResolvedProp,
        ResolvedTree,
        BeginSearchTreeConflictDetails,
        TreeConflictDetailsProgress,
        EndSearchTreeConflictDetails
    }

    /// <summary>
    /// Inapplicable is 0 and Conflicted is 7, by declaration order.
    /// </summary>
    public enum NotifyState
    {
        Inapplicable,
        Unknown,
        Unchanged,
        Missing,
        Obstructed,
        Changed,
        Merged,
        Conflicted
    }

    /// <summary>
    /// Bit flags on a uint: NotYetValid is 1, Expired 2, CNMismatch 4 and UnknownCA 8, so an
    /// expired certificate from an unknown CA gives 2 | 8 = 10.
    /// </summary>
    public enum SSLAuthFailures : uint
    {
        UnknownCA = 1 << 3,
        CNMismatch = 1 << 2,
        NotYetValid = 1 << 0,
        Expired = 1 << 1,
        Other = 1 << 30 /* all other failures */
    }

    /// <summary>
    /// Because msg is an out parameter, every implementation must assign it before returning.
    /// </summary>
    public delegate void LogMessageCallback(out String msg);
    public delegate void GetStatusCallback(String path, Status status);
    public delegate void ProgressCallback(Int64 progress);
    public delegate void ItemOperationCallback(WcNotify notify);
    /// <summary>
    /// Receives the realm and the initial credentials, and returns the credentials to use.
    /// </summary>
    public delegate SimpleCredentials SimpleAuthCallback(String realm, SimpleCredentials initialCreds);
}
