/*
 * Immutable snapshot of one working-copy item's status: two node kinds, five status kinds, URL,
 * revision, lock and copy details, and conflict kind.
 */
namespace PriveLix.Subversion
{
    public sealed class Status
    {
        public readonly SvnNodeKind WcNodeKind;
        public readonly SvnNodeKind ActualNodeKind;
        public readonly WcStatusKind NodeStatus;
        public readonly WcStatusKind TextStatus;
        public readonly WcStatusKind PropStatus;
        public readonly WcStatusKind CompatTextStatus;
        public readonly WcStatusKind CompatPropStatus;
        public readonly string Url;
        public readonly int Revision;
        public readonly bool IsLocked;
        /// <summary>
        /// The constructor stores Copied, CopiedFromURL and CopiedFromRevision as given; nothing
        /// here ties them together.
        /// </summary>
        public readonly bool Copied;
        public readonly string  CopiedFromURL;
        public readonly int CopiedFromRevision;
        public readonly ConflictKind Conflict;

        /// <summary>
        /// Argument order differs from field order: isLocked comes before revision, so positional
        /// callers pass the bool first. A swap fails to compile, because bool and int do not
        /// convert to each other.
        /// </summary>
        public Status(
            SvnNodeKind wcNodeKind, SvnNodeKind actualNodeKind,
            WcStatusKind nodeStatus, WcStatusKind textStatus, WcStatusKind propStatus,
            WcStatusKind compatTextStatus, WcStatusKind compatPropStatus,
            string url, bool isLocked, int revision,
            bool copied,
            string copiedFromURL, int copiedFromRevision,
            ConflictKind conflict)
        {
            WcNodeKind = wcNodeKind;
            ActualNodeKind = actualNodeKind;
            NodeStatus = nodeStatus;
            TextStatus = textStatus;
            PropStatus = propStatus;
            CompatTextStatus = compatTextStatus;
            CompatPropStatus = compatPropStatus;
            Url = url;
            IsLocked = isLocked;
            Revision = revision;
            Copied = copied;
            CopiedFromURL = copiedFromURL;
            CopiedFromRevision = copiedFromRevision;
            Conflict = conflict;
        }
    }
}
