using System.Collections.Generic;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    /// <summary>
    /// A node of the pending changes tree (the root, a folder or a file) before the tree is
    /// flattened into the list the window shows.
    /// </summary>
    public class TreePendingChangesItem
    {
        private readonly List<TreePendingChangesItem> children = new List<TreePendingChangesItem>();

        public TreePendingChangesItem(PendingChangesItem item)
        {
            Item = item;
        }

        public PendingChangesItem Item { get; private set; }

        public IEnumerable<TreePendingChangesItem> Children
        {
            get { return children; }
        }

        public void AddChild(TreePendingChangesItem child)
        {
            children.Add(child);
        }
    }
}
