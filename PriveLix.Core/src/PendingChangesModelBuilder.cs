/*
 * Turns Subversion status entries into pending-changes rows, in two forms. The first Create builds
 * a tree under one working-copy root. Every folder row hangs directly under the root, and each
 * file hangs under its immediate parent folder, which is created as an unmodified placeholder when
 * it has no entry of its own. That tree is flattened depth-first into a PendingChangesModel. The
 * second Create serves a set of roots: it filters the entries, adds a row for every root, then
 * adds folder and file view models and sorts them. Both forms read a status the same way: an entry
 * that is Normal but Edited counts as Modified, and a copied flag wins for Normal, Added, Replaced
 * and Modified entries.
 */
using System.Collections.Generic;
using PriveLix.Utils;
using PriveLix.VS.Interface;

using ManagedSVN;

namespace PriveLix.Core
{
    public static class PendingChangesModelBuilder
    {
        /// <summary>
        /// Members are cast to int and stored as each row's type icon index, so reordering them
        /// changes the indices rows carry.
        /// </summary>
        private enum ItemTypeIcons
        {
            Folder,
            File,
        }

        /// <summary>
        /// Also stored as int icon indices. Several statuses share one member; for example,
        /// Missing, Conflicted, Obstructed and Incomplete all use Conflict.
        /// </summary>
        private enum ItemStatusIcons
        {
            Added,
            Copied,
            Conflict,
            Deleted,
            Modified,
            Normal,
            Unversioned
        }

        /// <summary>
        /// Cast to int as the indentation level: 0 for the root, 1 for folders and for files
        /// directly in the root, and 2 for files inside a subfolder.
        /// </summary>
        private enum Indentation
        {
            Root,
            Folder,
            File
        }

        /// <summary>
        /// Status used for the root row and for folders that only exist as the parent of a changed
        /// file: a directory whose statuses are all Normal.
        /// </summary>
        private static readonly RawStatus UnmodifiedFolderStatus =
            new RawStatus(SvnNodeKind.Dir, WcStatusKind.Normal, WcStatusKind.Normal, WcStatusKind.Normal,
                          -1, null, false, false, null, -1, EditedStatus.Unknown);

        public static PendingChangesModel Create(string wcroot, IEnumerable<PathRawStatus> paths, bool includeUnversionedFiles)
        {
            // Keyed by full path and seeded with the root, so a file directly in wcroot finds the
            // root row as its parent. Lookups use the dictionary's default string comparison, not
            // FileUtils.ArePathsEqual.
            IDictionary<string, TreePendingChangesItem> folders = new SortedDictionary<string, TreePendingChangesItem>();
            TreePendingChangesItem rootItem = CreateRootItem(wcroot);
            folders.Add(wcroot, rootItem);

            foreach (PathRawStatus item in paths)
            {
                // Unversioned entries are dropped before any row or placeholder is made for them.
                if (!includeUnversionedFiles && item.Status.NodeStatus == WcStatusKind.Unversioned)
                    continue;

                ItemStatusIcons treeImageIndex;
                string statusDescription;

                GetStatusDescription(item.Status, out treeImageIndex, out statusDescription);

                if (item.Status.NodeKind == SvnNodeKind.Dir)
                {
                    TreePendingChangesItem folderItem;

                    // The folder may already exist, either as a placeholder made for an earlier
                    // file or as the root itself. Its status, icon and tooltip are then
                    // overwritten in place and its children are kept.
                    if (folders.TryGetValue(item.FullPath, out folderItem))
                    {
                        folderItem.Item.RawStatus = item.Status;
                        folderItem.Item.StatusImageIndex = (int)treeImageIndex;
                        folderItem.Item.Tooltip = statusDescription;
                    }
                    else
                    {
                        folderItem = CreateFolderItem(wcroot, item.FullPath, item.Status, statusDescription, treeImageIndex);

                        folders.Add(item.FullPath, folderItem);
                        rootItem.AddChild(folderItem);
                    }
                }
                else
                {
                    // Only the immediate parent gets a row. For example, with wcroot C:\wc, a file
                    // at C:\wc\a\b\f.cs adds one placeholder folder for C:\wc\a\b under the root,
                    // with a caption relative to the root, and no row for C:\wc\a.
                    string parent = FileUtils.GetParentName(item.FullPath);

                    TreePendingChangesItem folderItem;

                    if (!folders.TryGetValue(parent, out folderItem))
                    {
                        folderItem = CreateFolderItem(wcroot, parent, UnmodifiedFolderStatus, "Unmodified", ItemStatusIcons.Normal);

                        folders.Add(parent, folderItem);
                        rootItem.AddChild(folderItem);
                    }
                    folderItem.AddChild(CreateFileItem(wcroot, item.FullPath, item.Status, statusDescription, treeImageIndex));
                }
            }

            // Flattening is depth-first pre-order: the root, then each folder followed by its
            // files, in Children order.
            var model = new PendingChangesModel(FlattenTree(rootItem));
            return model;
        }

        /// <summary>
        /// The row of one changed path below wcroot, as Create makes it (the multi-root status holder
        /// hands its changes on in these rows).
        /// </summary>
        public static PendingChangesItem CreateItem(string wcroot, PathRawStatus change)
        {
            ItemStatusIcons treeImageIndex;
            string statusDescription;
            GetStatusDescription(change.Status, out treeImageIndex, out statusDescription);

            // This uses the same folder or file split as Create but links the row to no parent. A
            // file's indentation still depends on whether its parent equals wcroot.
            TreePendingChangesItem item = change.Status.NodeKind == SvnNodeKind.Dir
                ? CreateFolderItem(wcroot, change.FullPath, change.Status, statusDescription, treeImageIndex)
                : CreateFileItem(wcroot, change.FullPath, change.Status, statusDescription, treeImageIndex);
            return item.Item;
        }

        /// <summary>
        /// The form PendingChangesViewModel (the WPF tool window) reads: a tree per working-copy root of the set, as item view
        /// models in the order their CompareTo gives; ChangeCount counts the changed paths shown.
        /// </summary>
        public static (IReadOnlyList<IPendingChangesItemViewModel> Items, int ChangeCount, bool HasFiles) Create(
            IEnumerable<PathRawStatus> paths, bool includeUnversionedFiles, WcRootSet wcRoots)
        {
            // The first pass filters the entries and records directory statuses. This lets a
            // parent folder or root met later through a file take its real status even when its
            // own entry comes after that file.
            var changes = new List<PathRawStatus>();
            var folderStatuses = new Dictionary<string, RawStatus>();
            foreach (PathRawStatus item in paths)
            {
                if (!includeUnversionedFiles && item.Status.NodeStatus == WcStatusKind.Unversioned)
                    continue;
                // Entries that lie outside every root of the set are dropped and are not counted
                // in ChangeCount.
                if (wcRoots.FindRoot(item.FullPath) == null)
                    continue;

                changes.Add(item);
                // The indexer lets a later entry for the same directory replace the earlier status
                // instead of throwing.
                if (item.Status.NodeKind == SvnNodeKind.Dir)
                    folderStatuses[item.FullPath] = item.Status;
            }

            var items = new List<IPendingChangesItemViewModel>();
            var roots = new Dictionary<string, PendingChangesItemViewModel>();
            var folders = new Dictionary<string, PendingChangesItemViewModel>();
            bool hasFiles = false;

            // Every root gets a row even when nothing below it changed. The row is registered in
            // both roots and folders, so a directory entry for the root path adds no second row.
            foreach (WcRootSet.WcRoot root in wcRoots.AllRoots)
            {
                RawStatus rootStatus;
                if (!folderStatuses.TryGetValue(root.RootPath, out rootStatus))
                    rootStatus = UnmodifiedFolderStatus;

                var rootItem = new PendingChangesItemViewModel(null, null, PendingChangesItemType.Directory, GetItemStatus(rootStatus),
                    (int)Indentation.Root, root.RootPath, root.RootPath, true, root == wcRoots.PrimaryRoot, IsPropertyModified(rootStatus), false, false);
                roots[root.RootPath] = rootItem;
                folders[root.RootPath] = rootItem;
                items.Add(rootItem);
            }

            foreach (PathRawStatus item in changes)
            {
                // The roots indexer throws KeyNotFoundException if FindRootPath gives a path that
                // is not one of the RootPath keys, so it has to agree with the FindRoot check in
                // the first pass.
                string rootPath = wcRoots.FindRootPath(item.FullPath);
                PendingChangesItemViewModel rootItem = roots[rootPath];

                if (item.Status.NodeKind == SvnNodeKind.Dir)
                {
                    // An existing row is left as it is. Unlike the first Create, no status is
                    // overwritten, because rows made on demand already took their status from
                    // folderStatuses.
                    if (!folders.ContainsKey(item.FullPath))
                    {
                        PendingChangesItemViewModel folderItem = CreateFolderItemViewModel(rootItem, item.FullPath, item.Status);
                        folders.Add(item.FullPath, folderItem);
                        items.Add(folderItem);
                    }
                }
                else
                {
                    string parent = FileUtils.GetParentName(item.FullPath);

                    PendingChangesItemViewModel folderItem;
                    // A file directly in the root attaches to the root row and gets indentation 1.
                    // Any other file gets indentation 2 under its parent's row, which is created
                    // on demand.
                    if (FileUtils.ArePathsEqual(rootPath, parent))
                    {
                        folderItem = rootItem;
                    }
                    else if (!folders.TryGetValue(parent, out folderItem))
                    {
                        RawStatus parentStatus;
                        if (!folderStatuses.TryGetValue(parent, out parentStatus))
                            parentStatus = UnmodifiedFolderStatus;

                        folderItem = CreateFolderItemViewModel(rootItem, parent, parentStatus);
                        folders.Add(parent, folderItem);
                        items.Add(folderItem);
                    }

                    items.Add(new PendingChangesItemViewModel(rootItem, folderItem, PendingChangesItemType.File, GetItemStatus(item.Status),
                        (int)(folderItem == rootItem ? Indentation.Folder : Indentation.File), FileUtils.GetFileName(item.FullPath), item.FullPath,
                        false, false, IsPropertyModified(item.Status), false, false));
                    // HasFiles becomes true only when a file row is added, so a set containing
                    // only directory changes leaves it false.
                    hasFiles = true;
                }
            }

            // The final order comes wholly from CompareTo. List.Sort is not stable, so rows that
            // compare equal may swap places.
            items.Sort((x, y) => x.CompareTo(y));
            // Example with one root: entries C:\wc\x\f.cs and C:\wc\x\g.cs give ChangeCount 2 but
            // four rows (the root, placeholder x and two files). The count covers kept entries,
            // directories included, not rows.
            return (items, changes.Count, hasFiles);
        }

        /// <summary>
        /// Every folder view model takes the root as both its root and its parent, has indentation
        /// 1 and a caption relative to the root path, so nested folders appear side by side rather
        /// than nested.
        /// </summary>
        private static PendingChangesItemViewModel CreateFolderItemViewModel(PendingChangesItemViewModel rootItem, string fullPath, RawStatus rawStatus)
        {
            return new PendingChangesItemViewModel(rootItem, rootItem, PendingChangesItemType.Directory, GetItemStatus(rawStatus),
                (int)Indentation.Folder, FileUtils.GetRelativePath(rootItem.Path, fullPath), fullPath, false, false, IsPropertyModified(rawStatus), false, false);
        }

        /// <summary>
        /// Only a Modified property status counts; any other property status, Conflicted included,
        /// reads as unmodified here.
        /// </summary>
        private static bool IsPropertyModified(RawStatus status)
        {
            return status.PropStatus == WcStatusKind.Modified;
        }

        // The same reading of a status as GetStatusDescription, as the item view models' status.
        private static PendingChangesItemStatus GetItemStatus(RawStatus status)
        {
            // Copied is checked before the switch, so a qualifying copied entry never shows as
            // Added, Replaced or Modified.
            if (IsPathConsideredCopied(status))
                return PendingChangesItemStatus.Copied;

            switch (GetEffectiveStatus(status))
            {
                case WcStatusKind.None: return PendingChangesItemStatus.None;
                case WcStatusKind.Unversioned: return PendingChangesItemStatus.Unversioned;
                case WcStatusKind.Normal: return PendingChangesItemStatus.Unmodified;
                case WcStatusKind.Added: return PendingChangesItemStatus.Added;
                case WcStatusKind.Missing: return PendingChangesItemStatus.Missing;
                case WcStatusKind.Deleted: return PendingChangesItemStatus.Deleted;
                case WcStatusKind.Replaced: return PendingChangesItemStatus.Replaced;
                case WcStatusKind.Modified: return PendingChangesItemStatus.Modified;
                case WcStatusKind.Merged: return PendingChangesItemStatus.Merged;
                case WcStatusKind.Conflicted: return PendingChangesItemStatus.Conflicted;
                case WcStatusKind.Ignored: return PendingChangesItemStatus.Ignored;
                case WcStatusKind.Obstructed: return PendingChangesItemStatus.Obstructed;
                case WcStatusKind.External: return PendingChangesItemStatus.External;
                case WcStatusKind.Incomplete: return PendingChangesItemStatus.Incomplete;
                // An unrecognised status is logged and shown as None instead of throwing.
                default:
                    Log.Error("Unknown node status: {0}", status.NodeStatus);
                    return PendingChangesItemStatus.None;
            }
        }

        /// <summary>
        /// The recursion depth equals the tree depth, which the first Create keeps at three levels:
        /// root, folder and file.
        /// </summary>
        private static IList<IPendingChangesItem> FlattenTree(TreePendingChangesItem root)
        {
            IList<IPendingChangesItem> flattenedItems = new List<IPendingChangesItem>();
            FlattenTreeRecursively(root, flattenedItems);
            return flattenedItems;
        }

        private static void FlattenTreeRecursively(TreePendingChangesItem currentItem, ICollection<IPendingChangesItem> flattenedItems)
        {
            flattenedItems.Add(currentItem.Item);

            foreach (TreePendingChangesItem childItem in currentItem.Children)
            {
                FlattenTreeRecursively(childItem, flattenedItems);
            }
        }

        /// <summary>
        /// Only the combination of a Normal node status with the Edited flag is changed, to
        /// Modified; every other status passes through unchanged.
        /// </summary>
        private static WcStatusKind GetEffectiveStatus(RawStatus status)
        {
            if (status.NodeStatus == WcStatusKind.Normal && status.Edited == EditedStatus.Edited)
            {
                return WcStatusKind.Modified;
            }

            return status.NodeStatus;
        }

        /// <summary>
        /// Example: a copied entry with Normal node status and the Edited flag has effective status
        /// Modified, so it is shown as Copied. A copied entry that is Missing, Deleted or any other
        /// status shows that status instead.
        /// </summary>
        private static bool IsPathConsideredCopied(RawStatus status)
        {
            if (!status.Copied)
                return false;

            switch (GetEffectiveStatus(status))
            {
                case WcStatusKind.Normal:
                case WcStatusKind.Added:
                case WcStatusKind.Replaced:
                case WcStatusKind.Modified:
                    return true;

                case WcStatusKind.Missing:
                case WcStatusKind.Deleted:
                default:
                    return false;
            }
        }

        /// <summary>
        /// Icon and text come out together. The tree rows store the text as their tooltip, and
        /// GetItemStatus must stay in step with this mapping.
        /// </summary>
        private static void GetStatusDescription(RawStatus status, out ItemStatusIcons image, out string text)
        {
            if (IsPathConsideredCopied(status))
            {
                image = ItemStatusIcons.Copied;
                text = "Copied";
                return;
            }

            switch (GetEffectiveStatus(status))
            {
                case WcStatusKind.None:
                    image = ItemStatusIcons.Normal;
                    text = "None";
                    break;

                case WcStatusKind.Unversioned:
                    image = ItemStatusIcons.Unversioned;
                    text = "Unversioned";
                    break;

                case WcStatusKind.Normal:
                    image = ItemStatusIcons.Normal;
                    text = "Unmodified";
                    break;

                case WcStatusKind.Added:
                    image = ItemStatusIcons.Added;
                    text = "Added";
                    break;

                case WcStatusKind.Missing:
                    image = ItemStatusIcons.Conflict;
                    text = "Missing";
                    break;

                case WcStatusKind.Deleted:
                    image = ItemStatusIcons.Deleted;
                    text = "Deleted";
                    break;

                // Replaced reuses the Added icon and differs from it only in its text.
                case WcStatusKind.Replaced:
                    image = ItemStatusIcons.Added;
                    text = "Replaced";
                    break;

                case WcStatusKind.Modified:
                    image = ItemStatusIcons.Modified;
                    text = "Modified";
                    break;

                case WcStatusKind.Merged:
                    image = ItemStatusIcons.Modified;
                    text = "Merged";
                    break;

                case WcStatusKind.Conflicted:
                    image = ItemStatusIcons.Conflict;
                    text = "Conflicted";
                    break;

                case WcStatusKind.Ignored:
                    image = ItemStatusIcons.Normal;
                    text = "Ignored";
                    break;

                case WcStatusKind.Obstructed:
                    image = ItemStatusIcons.Conflict;
                    text = "Obstructed";
                    break;

                case WcStatusKind.External:
                    image = ItemStatusIcons.Normal;
                    text = "External";
                    break;

                case WcStatusKind.Incomplete:
                    image = ItemStatusIcons.Conflict;
                    text = "Incomplete";
                    break;

                default:
                    Log.Error("Unknown node status: {0}", status.NodeStatus);
                    image = ItemStatusIcons.Normal;
                    text = "Unknown";
                    break;
            }
        }

        /// <summary>
        /// The root row uses the full wcroot path as both caption and path, type icon index 0 (the
        /// same value as ItemTypeIcons.Folder), the placeholder status, and a bold, uppercase
        /// style.
        /// </summary>
        private static TreePendingChangesItem CreateRootItem(string wcroot)
        {
            PendingChangesItem item = new PendingChangesItem(
                wcroot, wcroot, UnmodifiedFolderStatus, 0,
                "Unmodified",
                (int)ItemStatusIcons.Normal,
                (int)Indentation.Root,
                true,
                PendingChangesItemStyle.Bold | PendingChangesItemStyle.Uppercase);

            return new TreePendingChangesItem(item);
        }

        private static TreePendingChangesItem CreateFolderItem(
            string wcroot,
            string fullPath,
            RawStatus rawStatus,
            string tooltip,
            ItemStatusIcons statusImageIndex)
        {
            // The caption is the folder's path relative to wcroot, not just its name, because all
            // folders sit on one level under the root.
            string caption = FileUtils.GetRelativePath(wcroot, fullPath);

            PendingChangesItem item = new PendingChangesItem(
                caption,
                fullPath,
                rawStatus,
                (int)ItemTypeIcons.Folder,
                tooltip,
                (int)statusImageIndex,
                (int)Indentation.Folder,
                true,
                PendingChangesItemStyle.Bold);

            return new TreePendingChangesItem(item);
        }

        private static TreePendingChangesItem CreateFileItem(
            string wcroot,
            string fullPath,
            RawStatus rawStatus,
            string tooltip,
            ItemStatusIcons statusImageIndex)
        {
            string caption = FileUtils.GetFileName(fullPath);
            string parent = FileUtils.GetParentName(fullPath);

            // Example with wcroot C:\wc: C:\wc\f.cs has parent C:\wc and gets Folder (1), while
            // C:\wc\src\f.cs gets File (2).
            Indentation indentation = FileUtils.ArePathsEqual(wcroot, parent)
                                            ? Indentation.Folder
                                            : Indentation.File;

            PendingChangesItem item = new PendingChangesItem(
                caption,
                fullPath,
                rawStatus,
                (int)ItemTypeIcons.File,
                tooltip,
                (int)statusImageIndex,
                (int)indentation,
                false,
                PendingChangesItemStyle.Normal);

            return new TreePendingChangesItem(item);
        }
    }
}
