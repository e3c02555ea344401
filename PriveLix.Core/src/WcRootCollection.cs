/*
 * Holds working-copy root paths with their info and one primary root, and answers which root
 * contains a given path. Roots is a snapshot of the dictionary keys taken at construction, while
 * GetWcRootInfo reads the dictionary itself.
 */
using System.Collections.Generic;

namespace PriveLix.Core
{
  public class WcRootCollection
  {
    private readonly IReadOnlyDictionary<string, ManagedSVN.WcRootInfo> rootInfos;

    public WcRootCollection(string primaryRoot, IReadOnlyDictionary<string, ManagedSVN.WcRootInfo> rootInfos)
    {
      this.rootInfos = rootInfos;
      this.PrimaryRoot = primaryRoot;
      // Later changes to the passed dictionary are not seen by Roots or GetRoot.
      this.Roots = new List<string>(rootInfos.Keys).ToArray();
    }

    /// <summary>
    /// Compares the primary root and the root sets regardless of order; the info values are not
    /// compared.
    /// </summary>
    public bool IsSame(WcRootCollection other)
    {
      if (this.PrimaryRoot != other.PrimaryRoot)
        return false;

      HashSet<string> rootsSet = new HashSet<string>(this.Roots);
      HashSet<string> otherRootsSet = new HashSet<string>(other.Roots);

      if (!rootsSet.SetEquals(otherRootsSet))
        return false;

      return true;
    }

    public string PrimaryRoot { get; private set; }

    public string[] Roots { get; private set; }

    /// <summary>
    /// Returns null when no root contains the path; with roots "C:\a" and "C:\a\b" and path
    /// "C:\a\b\c", the deeper "C:\a\b" wins.
    /// </summary>
    public string GetRoot(string path)
    {
      string result = null;
      foreach (var root in this.Roots)
      {
        if (PriveLix.Utils.FileUtils.IsPathDescendant(root, path))
        {
          // Keep the deepest root that contains the path:
          if (result == null || PriveLix.Utils.FileUtils.IsPathDescendant(result, root))
            result = root;
        }
      }
      return result;
    }

    public ManagedSVN.WcRootInfo GetWcRootInfo(string rootPath)
    {
      ManagedSVN.WcRootInfo info;
      // Only an exact key match, under the dictionary's comparer, finds info.
      if (this.rootInfos.TryGetValue(rootPath, out info))
        return info;

      return null;
    }
  }
}
