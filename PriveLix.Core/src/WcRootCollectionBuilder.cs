/*
 * Collects roots into a dictionary and marks a primary, then Build passes that same dictionary to
 * a new WcRootCollection.
 */
using System.Collections.Generic;

namespace PriveLix.Core
{
  public class WcRootCollectionBuilder
  {
    private string primaryRoot;
    private Dictionary<string, ManagedSVN.WcRootInfo> rootInfos;

    public WcRootCollectionBuilder()
    {
      this.primaryRoot = null;
      this.rootInfos = new Dictionary<string, ManagedSVN.WcRootInfo>();
    }

    public void MergeRoot(string rootPath, ManagedSVN.WcRootInfo rootInfo, bool isPrimary)
    {
      // Merging a path again replaces its info; the last primary merge wins, and the primary stays
      // null if none is flagged.
      this.rootInfos[rootPath] = rootInfo;
      if (isPrimary)
        this.primaryRoot = rootPath;
    }

    public WcRootCollection Build()
    {
      return new WcRootCollection(this.primaryRoot, this.rootInfos);
    }
  }
}
