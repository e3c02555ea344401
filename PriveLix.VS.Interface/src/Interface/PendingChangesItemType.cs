/*
 * Whether a Pending Changes item is a directory or a file.
 */
namespace PriveLix.VS.Interface
{
    public enum PendingChangesItemType
    {
        Directory,
        File
    }
}
