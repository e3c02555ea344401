namespace PriveLix.VS.Interface
{
  public enum SelectSolutionItemType
  {
    SolutionFile,
    WorkspaceRoot
  }
}
