/*
 * Two node kinds, directory or file, with Folder as an alias of Directory.
 */
namespace PriveLix.VS.Interface
{
    public enum NodeType
    {
        Directory,
        File,

        Folder = Directory,
    }
}
