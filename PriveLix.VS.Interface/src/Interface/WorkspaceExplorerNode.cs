/*
 * A workspace explorer entry: its full path and whether it is a directory.
 */
namespace PriveLix.VS.Interface {
  public class WorkspaceExplorerNode {
    public readonly string FullPath;
    public readonly bool IsDir;

    public WorkspaceExplorerNode(string fullPath, bool isDir) {
      FullPath = fullPath;
      IsDir = isDir;
    }
  }
}
