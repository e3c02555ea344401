/*
 * Immutable pair of a path and its kind; ToString builds its display text.
 */
namespace PriveLix.VS.Interface
{
  public class SelectSolutionItem
  {
    public string Path { get; }
    public SelectSolutionItemType Type { get; }

    public SelectSolutionItem(string path, SelectSolutionItemType type)
    {
      Path = path;
      Type = type;
    }

    public override string ToString()
    {
      switch (Type)
      {
        case SelectSolutionItemType.SolutionFile:
          string name = System.IO.Path.GetFileName(Path);
          return $"{name} ({Path})";
        case SelectSolutionItemType.WorkspaceRoot:
          return $"Working Copy Folder ({Path})";
        default:
          return Path;
      }
    }
  }
}
