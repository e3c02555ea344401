/*
 * Icons for solution items, source-control states, file states and notices. Members take values in
 * order from None at 0, so inserting one shifts every later value.
 */
namespace PriveLix.VS.Interface
{
    public enum VsIcon
    {
        None,
        Solution,
        Folder,
        File,

        Normal,
        Unversioned,
        Added,
        Copied,
        Conflicted,
        Deleted,
        Modified,

        FileSubversion,
        FileUnversioned,
        FileAdded,
        FileCopied,
        FileConflicted,
        FileDeleted,
        FileModified,

        Information,
        Warning,
        Error,

        StatusSuspension,
        StatusWarning
    }
}
