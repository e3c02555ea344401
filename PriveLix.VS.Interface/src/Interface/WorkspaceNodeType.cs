/*
 * The kind of a workspace (Open Folder) item in a workspace nodes event.
 */
namespace PriveLix.VS.Interface {
  public enum WorkspaceNodeType {
    File,
    Directory
  }
}
