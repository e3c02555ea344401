/*
 * The status of one item listed in the Pending Changes window; None, the first member, is the
 * default value.
 */
namespace PriveLix.VS.Interface
{
    public enum PendingChangesItemStatus
    {
        None,
        Unversioned,
        Unmodified,
        Added,
        Copied,
        Missing,
        Deleted,
        Replaced,
        Modified,
        Merged,
        Conflicted,
        Ignored,
        Obstructed,
        External,
        Incomplete
    }
}
