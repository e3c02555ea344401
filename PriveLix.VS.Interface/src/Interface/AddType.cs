/*
 * Two add kinds, existing file or new file; AddNewItem and CloneFile are aliases that share their
 * values.
 */
namespace PriveLix.VS.Interface
{
    public enum AddType
    {
        AddExistingFile,
        AddNewFile,

        AddNewItem = AddNewFile,
        CloneFile = AddExistingFile,
    }
}
