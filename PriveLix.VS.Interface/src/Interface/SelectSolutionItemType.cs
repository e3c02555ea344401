namespace PriveLix.VS.Interface
{
  public enum SelectSolutionItemType
  {
    SolutionFile,
    WorkspaceRoot,

    // Other names the callers use for the same kinds.
    Solution = SolutionFile,
    File = SolutionFile,
    Folder = WorkspaceRoot,
    WorkingCopyRootFolder = WorkspaceRoot
  }
}
