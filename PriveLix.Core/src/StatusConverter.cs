using ManagedSVN;

namespace PriveLix.Core
{
    /// <summary>
    /// The traffic light of one item from its own status: green when it is unchanged, yellow when
    /// it is changed (in the working copy, or only in an editor), red when it needs attention
    /// (conflicted, obstructed, incomplete); ignored items are Ignored and items that Subversion
    /// does not track are Unknown, so neither colours the folders above them.
    /// </summary>
    public static class StatusConverter
    {
        public static VisualStatus RawStatusToVisualStatus(RawStatus status)
        {
            switch (status.NodeStatus)
            {
                case WcStatusKind.Ignored:
                    return VisualStatus.Ignored;

                case WcStatusKind.None:
                case WcStatusKind.Unversioned:
                    return VisualStatus.Unknown;

                case WcStatusKind.Conflicted:
                case WcStatusKind.Obstructed:
                case WcStatusKind.Incomplete:
                    return VisualStatus.Red;

                case WcStatusKind.Added:
                case WcStatusKind.Deleted:
                case WcStatusKind.Replaced:
                case WcStatusKind.Modified:
                case WcStatusKind.Merged:
                case WcStatusKind.Missing:
                    return VisualStatus.Yellow;

                default:
                    return status.Edited == EditedStatus.Edited ? VisualStatus.Yellow : VisualStatus.Green;
            }
        }
    }
}
