using System.Collections.Generic;
using PriveLix.Utils;
using PriveLix.VS.Interface;

using ManagedSVN;

namespace PriveLix.Core
{
    public static class PendingChangesModelBuilder
    {
        private enum ItemTypeIcons
        {
            Folder,
            File,
        }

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

        private enum Indentation
        {
            Root,
            Folder,
            File
        }

        private static readonly RawStatus UnmodifiedFolderStatus =
            new RawStatus(SvnNodeKind.Dir, WcStatusKind.Normal, WcStatusKind.Normal, WcStatusKind.Normal,
                          -1, null, false, false, null, -1, EditedStatus.Unknown);

        public static PendingChangesModel Create(string wcroot, IEnumerable<PathRawStatus> paths, bool includeUnversionedFiles)
        {
            IDictionary<string, TreePendingChangesItem> folders = new SortedDictionary<string, TreePendingChangesItem>();
            TreePendingChangesItem rootItem = CreateRootItem(wcroot);
            folders.Add(wcroot, rootItem);

            foreach (PathRawStatus item in paths)
            {
                if (!includeUnversionedFiles && item.Status.NodeStatus == WcStatusKind.Unversioned)
                    continue;

                ItemStatusIcons treeImageIndex;
                string statusDescription;

                GetStatusDescription(item.Status, out treeImageIndex, out statusDescription);

                if (item.Status.NodeKind == SvnNodeKind.Dir)
                {
                    TreePendingChangesItem folderItem;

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

            TreePendingChangesItem item = change.Status.NodeKind == SvnNodeKind.Dir
                ? CreateFolderItem(wcroot, change.FullPath, change.Status, statusDescription, treeImageIndex)
                : CreateFileItem(wcroot, change.FullPath, change.Status, statusDescription, treeImageIndex);
            return item.Item;
        }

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

        private static WcStatusKind GetEffectiveStatus(RawStatus status)
        {
            if (status.NodeStatus == WcStatusKind.Normal && status.Edited == EditedStatus.Edited)
            {
                return WcStatusKind.Modified;
            }

            return status.NodeStatus;
        }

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
