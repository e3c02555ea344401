/*
 * The status trees of all working-copy roots of a WcRootSet, for StatusUpdaterState (the newer,
 * multi-root status updater). Each root keeps its tree in a StatusHolder, which does the tree work
 * (subtree replacement, changed paths, folder summaries, deleted URLs); a path belongs to the
 * deepest root that holds it. Across the roots the summaries merge as a folder merges its children:
 * the highest visual status and the sum of the locks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using PriveLix.Utils;

namespace PriveLix.Core
{
    public interface IMultiRootStatusHolder
    {
        IReadOnlyList<IStatusHolderRoot> Roots { get; }

        /// <summary>
        /// The root that holds the path and the path relative to it, or null when no root holds it.
        /// </summary>
        StatusHolderPath TryResolvePath(string path);

        NodeStatus GetStatus(string path);

        int GetLocksCount(string path);

        int GetIntegralLocksCount();

        VisualStatus GetIntegralStatus();

        bool ContainsDeletedItem(string url, int revision);

        IReadOnlyList<PendingChangesRoot> GetPendingChanges();
    }

    public class MultiRootStatusHolder : IMultiRootStatusHolder
    {
        private class Transaction : IStatusHolderRootTransaction
        {
            private readonly Action<ICollection<string>> commit;

            public Transaction(Action<ICollection<string>> commit)
            {
                this.commit = commit;
            }

            public void Commit(ICollection<string> changedPaths)
            {
                commit(changedPaths);
            }
        }

        private class Root : IStatusHolderRoot
        {
            public readonly StatusHolder Tree;

            /// <summary>
            /// The statuses of the last committed update, kept so that an edited-status update can
            /// rebuild the tree with only the edited states changed.
            /// </summary>
            private IReadOnlyList<RecursiveStatus> statuses;

            public Root(string rootPath)
            {
                RootPath = rootPath;
                Tree = new StatusHolder(rootPath);
                statuses = Array.Empty<RecursiveStatus>();
            }

            public string RootPath { get; }

            public string GetFullPath(string relativePath)
            {
                return relativePath.Length == 0 ? RootPath : Path.Combine(RootPath, relativePath);
            }

            public bool IsIgnored(string relativePath)
            {
                return Tree.IsIgnored(GetFullPath(relativePath));
            }

            public IStatusHolderRootTransaction BeginUpdateFull(IReadOnlyList<RecursiveStatus> statuses)
            {
                return new Transaction(changedPaths => Apply(statuses, changedPaths));
            }

            /// <summary>
            /// Asks the provider for the edited state of every path of the last update; the commit
            /// applies the answers to the statuses the root holds then, and leaves the tree alone when
            /// none differs.
            /// </summary>
            public IStatusHolderRootTransaction BeginUpdateEditedStatuses(IEditedStatusProvider editedStatusProvider)
            {
                var editedStatuses = new Dictionary<string, EditedStatus>(StringComparer.OrdinalIgnoreCase);
                foreach (var status in Volatile.Read(ref statuses))
                {
                    editedStatuses[status.RelativePath] = editedStatusProvider.GetEditedStatus(GetFullPath(status.RelativePath));
                }

                return new Transaction(changedPaths =>
                {
                    var updated = new List<RecursiveStatus>(statuses.Count);
                    var hasChanges = false;
                    foreach (var status in statuses)
                    {
                        if (editedStatuses.TryGetValue(status.RelativePath, out var editedStatus) && editedStatus != status.EditedStatus)
                        {
                            updated.Add(new RecursiveStatus(status.RelativePath, status.RawStatus, editedStatus));
                            hasChanges = true;
                        }
                        else
                        {
                            updated.Add(status);
                        }
                    }

                    if (hasChanges)
                    {
                        Apply(updated, changedPaths);
                    }
                });
            }

            private void Apply(IReadOnlyList<RecursiveStatus> newStatuses, ICollection<string> changedPaths)
            {
                var treeStatuses = new StatusRoot.RecursiveStatus[newStatuses.Count];
                for (var i = 0; i < treeStatuses.Length; i++)
                {
                    var status = newStatuses[i];
                    treeStatuses[i] = new StatusRoot.RecursiveStatus(status.RelativePath, WithEditedStatus(status.RawStatus, status.EditedStatus));
                }

                foreach (var path in Tree.UpdateStatuses(new StatusRoot(RootPath, treeStatuses)))
                {
                    changedPaths.Add(path);
                }

                Volatile.Write(ref statuses, newStatuses);
            }

            /// <summary>
            /// The tree reads the edited state from the raw status (an edited file shows as changed).
            /// </summary>
            private static RawStatus WithEditedStatus(RawStatus status, EditedStatus editedStatus)
            {
                return new RawStatus(status.NodeKind, status.NodeStatus, status.TextStatus, status.PropStatus, status.Revision,
                    status.DeletedURL, status.IsLocked, status.Copied, status.CopiedFromURL, status.CopiedFromRev, editedStatus);
            }
        }

        private readonly WcRootSet wcRoots;
        private readonly List<Root> roots;

        public MultiRootStatusHolder(WcRootSet wcRoots)
        {
            this.wcRoots = wcRoots;
            roots = new List<Root>();
            foreach (var rootPath in wcRoots.AllRootsPath)
            {
                roots.Add(new Root(rootPath));
            }
        }

        public IReadOnlyList<IStatusHolderRoot> Roots => roots;

        /// <summary>
        /// The deepest root that holds the path, as WcRootSet.FindRoot picks it.
        /// </summary>
        private Root FindRoot(string path)
        {
            var rootPath = wcRoots.FindRootPath(path);
            return rootPath == null ? null : roots.Find(root => root.RootPath == rootPath);
        }

        public StatusHolderPath TryResolvePath(string path)
        {
            var root = FindRoot(path);
            if (root == null)
                return null;

            var relativePath = FileUtils.NormalizePath(path).Substring(FileUtils.NormalizePath(root.RootPath).Length)
                .TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return new StatusHolderPath(path, root, relativePath);
        }

        public NodeStatus GetStatus(string path)
        {
            var root = FindRoot(path);
            return root != null ? root.Tree.GetStatus(path) : NodeStatus.UnknownStatus;
        }

        /// <summary>
        /// -1 for a path no root holds, as StatusHolder answers for a path its tree does not hold.
        /// </summary>
        public int GetLocksCount(string path)
        {
            var root = FindRoot(path);
            return root != null ? root.Tree.GetIntegralLocksCount(path) : -1;
        }

        public int GetIntegralLocksCount()
        {
            var result = 0;
            foreach (var root in roots)
            {
                result += Math.Max(0, root.Tree.GetIntegralLocksCount(root.RootPath));
            }
            return result;
        }

        public VisualStatus GetIntegralStatus()
        {
            if (roots.Count == 0)
                return VisualStatus.Unknown;

            var result = roots[0].Tree.GetStatus(roots[0].RootPath).IntegralStatus;
            for (var i = 1; i < roots.Count; i++)
            {
                result = VisualStatusUtils.MergeStatus(result, roots[i].Tree.GetStatus(roots[i].RootPath).IntegralStatus);
            }
            return result;
        }

        public bool ContainsDeletedItem(string url, int revision)
        {
            foreach (var root in roots)
            {
                if (root.Tree.ContainsDeletedItem(url, revision))
                    return true;
            }
            return false;
        }

        public IReadOnlyList<PendingChangesRoot> GetPendingChanges()
        {
            var result = new List<PendingChangesRoot>(roots.Count);
            foreach (var root in roots)
            {
                var changes = new List<PendingChangesItem>();
                foreach (var change in root.Tree.GetPendingChanges())
                {
                    changes.Add(PendingChangesModelBuilder.CreateItem(root.RootPath, change));
                }
                result.Add(new PendingChangesRoot(root.RootPath, changes));
            }
            return result;
        }
    }
}
