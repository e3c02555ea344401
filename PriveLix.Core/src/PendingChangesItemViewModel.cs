/*
 * Holds one row of the pending-changes list as an observable object. The constructor takes the
 * tree links, type, status, indent and text, and derives the type icon, status icon, tool tip and
 * versioned flag from type and status through the static lookup switches. Update copies a freshly
 * built row into an existing one through the notifying setters and leaves the two selection flags
 * alone, so a refresh keeps what the user selected. CompareTo defines the order the list is kept
 * in: by root path, then by containing directory path, then by own path. The list view model's
 * merge relies on that order.
 */
using System;
using PriveLix.Utils;
using PriveLix.VS.Interface;


namespace PriveLix.Core
{
    /// <summary>
    /// Only IsSelected and IsParentSelected have public setters; every other property is set by the
    /// constructor or copied in by Update.
    /// </summary>
    public class PendingChangesItemViewModel : ObservableObject, IPendingChangesItemViewModel, IComparable<IPendingChangesItemViewModel>
    {
        /// <summary>
        /// The root this item lies under; CompareTo reads it only when IsRoot is false and uses the
        /// item itself otherwise.
        /// </summary>
        private IPendingChangesItemViewModel root;
        /// <summary>
        /// Containing item in the tree; for a file it must be non-null, because FindActualParent in
        /// CompareTo reads Parent.IsRoot.
        /// </summary>
        private IPendingChangesItemViewModel parent;
        private PendingChangesItemType type;
        private PendingChangesItemStatus status;
        private VsIcon typeIcon;
        private VsIcon statusIcon;
        /// <summary>
        /// Nesting depth; FindParentItem in the list view model walks back to the nearest earlier
        /// row with a smaller value.
        /// </summary>
        private int indentCount;
        private string toolTip;
        private string title;
        private string path;
        private bool isRoot;
        private bool isPrimaryRoot;
        /// <summary>
        /// Derived from status rather than passed in: false only for None, Unversioned and Ignored.
        /// </summary>
        private bool isVersioned;
        private bool isPropertyModified;
        private bool isSelected;
        /// <summary>
        /// Set by the list view model when a selected row above this one has a path this item's
        /// path lies below; Update does not copy it.
        /// </summary>
        private bool isParentSelected;

        public IPendingChangesItemViewModel Root
        {
            get => this.root;
            private set => this.SetProperty(ref this.root, value);
        }

        public IPendingChangesItemViewModel Parent
        {
            get => this.parent;
            private set => this.SetProperty(ref this.parent, value);
        }

        public PendingChangesItemType Type
        {
            get => this.type;
            private set => this.SetProperty(ref this.type, value);
        }

        public PendingChangesItemStatus Status
        {
            get => this.status;
            private set => this.SetProperty(ref this.status, value);
        }

        public VsIcon TypeIcon
        {
            get => this.typeIcon;
            private set => this.SetProperty(ref this.typeIcon, value);
        }

        public VsIcon StatusIcon
        {
            get => this.statusIcon;
            private set => this.SetProperty(ref this.statusIcon, value);
        }

        public int IndentCount
        {
            get => this.indentCount;
            private set => this.SetProperty(ref this.indentCount, value);
        }

        public string ToolTip
        {
            get => this.toolTip;
            private set => this.SetProperty(ref this.toolTip, value);
        }

        public string Title
        {
            get => this.title;
            private set => this.SetProperty(ref this.title, value);
        }

        public string Path
        {
            get => this.path;
            private set => this.SetProperty(ref this.path, value);
        }

        public bool IsRoot
        {
            get => this.isRoot;
            private set => this.SetProperty(ref this.isRoot, value);
        }

        public bool IsPrimaryRoot
        {
            get => this.isPrimaryRoot;
            private set => this.SetProperty(ref this.isPrimaryRoot, value);
        }

        public bool IsVersioned
        {
            get => this.isVersioned;
            private set => this.SetProperty(ref this.isVersioned, value);
        }

        public bool IsPropertyModified
        {
            get => this.isPropertyModified;
            private set => this.SetProperty(ref this.isPropertyModified, value);
        }

        public bool IsSelected
        {
            get => this.isSelected;
            set => this.SetProperty(ref this.isSelected, value);
        }

        public bool IsParentSelected
        {
            get => this.isParentSelected;
            set => this.SetProperty(ref this.isParentSelected, value);
        }

        /// <summary>
        /// Writes the backing fields directly rather than through the setters, so building an item
        /// raises no PropertyChanged events. An undefined type or status makes the lookup helpers
        /// throw InvalidOperationException from here.
        /// </summary>
        public PendingChangesItemViewModel(IPendingChangesItemViewModel root, IPendingChangesItemViewModel parent, PendingChangesItemType type, PendingChangesItemStatus status, int indentCount,
            string title, string path, bool isRoot, bool isPrimaryRoot, bool isPropertyModified, bool isSelected, bool isParentSelected)
        {
            this.root = root;
            this.parent = parent;
            this.type = type;
            this.status = status;
            this.typeIcon = GetTypeIcon(type);
            this.statusIcon = GetStatusIcon(status);
            this.indentCount = indentCount;
            this.toolTip = GetToolTip(status);
            this.title = title;
            this.path = path;
            this.isRoot = isRoot;
            this.isPrimaryRoot = isPrimaryRoot;
            this.isVersioned = GetIsVersioned(status);
            this.isPropertyModified = isPropertyModified;
            this.isSelected = isSelected;
            this.isParentSelected = isParentSelected;
        }

        /// <summary>
        /// Copies every property except IsSelected and IsParentSelected from item, which is
        /// expected to describe the same row (CompareTo returning 0). Going through the setters
        /// lets bound views see each new value, while the untouched selection flags carry the
        /// user's selection across a refresh. Icons, tool tip and versioned flag are copied as
        /// already derived, not recomputed.
        /// </summary>
        public void Update(IPendingChangesItemViewModel item)
        {
            this.Root = item.Root;
            this.Parent = item.Parent;
            this.Type = item.Type;
            this.Status = item.Status;
            this.TypeIcon = item.TypeIcon;
            this.StatusIcon = item.StatusIcon;
            this.IndentCount = item.IndentCount;
            this.ToolTip = item.ToolTip;
            this.Title = item.Title;
            this.Path = item.Path;
            this.IsRoot = item.IsRoot;
            this.IsPrimaryRoot = item.IsPrimaryRoot;
            this.IsVersioned = item.IsVersioned;
            this.IsPropertyModified = item.IsPropertyModified;
        }

        /// <summary>
        /// Several statuses share an icon: Replaced shows as added, Merged as modified, and
        /// Missing, Obstructed and Incomplete as conflicted. None, Unmodified, Ignored and External
        /// all use the plain versioned-file icon. Any value not listed, such as an out-of-range
        /// cast, reaches the throw.
        /// </summary>
        private static VsIcon GetStatusIcon(PendingChangesItemStatus status)
        {
            switch (status)
            {
                case PendingChangesItemStatus.None:
                    return VsIcon.FileSubversion;
                case PendingChangesItemStatus.Unversioned:
                    return VsIcon.FileUnversioned;
                case PendingChangesItemStatus.Unmodified:
                    return VsIcon.FileSubversion;
                case PendingChangesItemStatus.Added:
                    return VsIcon.FileAdded;
                case PendingChangesItemStatus.Copied:
                    return VsIcon.FileCopied;
                case PendingChangesItemStatus.Missing:
                    return VsIcon.FileConflicted;
                case PendingChangesItemStatus.Deleted:
                    return VsIcon.FileDeleted;
                case PendingChangesItemStatus.Replaced:
                    return VsIcon.FileAdded;
                case PendingChangesItemStatus.Modified:
                    return VsIcon.FileModified;
                case PendingChangesItemStatus.Merged:
                    return VsIcon.FileModified;
                case PendingChangesItemStatus.Conflicted:
                    return VsIcon.FileConflicted;
                case PendingChangesItemStatus.Ignored:
                    return VsIcon.FileSubversion;
                case PendingChangesItemStatus.Obstructed:
                    return VsIcon.FileConflicted;
                case PendingChangesItemStatus.External:
                    return VsIcon.FileSubversion;
                case PendingChangesItemStatus.Incomplete:
                    return VsIcon.FileConflicted;
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Only Directory and File are mapped; any other value throws, and FindActualParent in
        /// CompareTo applies the same rule.
        /// </summary>
        private static VsIcon GetTypeIcon(PendingChangesItemType type)
        {
            switch (type)
            {
                case PendingChangesItemType.Directory:
                    return VsIcon.Folder;
                case PendingChangesItemType.File:
                    return VsIcon.File;
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// The tool tip is the status name spelled out; a status without a case here makes
        /// construction throw.
        /// </summary>
        private static string GetToolTip(PendingChangesItemStatus status)
        {
            switch (status)
            {
                case PendingChangesItemStatus.None:
                    return "None";
                case PendingChangesItemStatus.Unversioned:
                    return "Unversioned";
                case PendingChangesItemStatus.Unmodified:
                    return "Unmodified";
                case PendingChangesItemStatus.Added:
                    return "Added";
                case PendingChangesItemStatus.Copied:
                    return "Copied";
                case PendingChangesItemStatus.Missing:
                    return "Missing";
                case PendingChangesItemStatus.Deleted:
                    return "Deleted";
                case PendingChangesItemStatus.Replaced:
                    return "Replaced";
                case PendingChangesItemStatus.Modified:
                    return "Modified";
                case PendingChangesItemStatus.Merged:
                    return "Merged";
                case PendingChangesItemStatus.Conflicted:
                    return "Conflicted";
                case PendingChangesItemStatus.Ignored:
                    return "Ignored";
                case PendingChangesItemStatus.Obstructed:
                    return "Obstructed";
                case PendingChangesItemStatus.External:
                    return "External";
                case PendingChangesItemStatus.Incomplete:
                    return "Incomplete";
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Ignored items count as unversioned, while Missing and External items still count as
        /// versioned.
        /// </summary>
        private static bool GetIsVersioned(PendingChangesItemStatus status)
        {
            switch (status)
            {
                case PendingChangesItemStatus.None:
                    return false;
                case PendingChangesItemStatus.Unversioned:
                    return false;
                case PendingChangesItemStatus.Unmodified:
                    return true;
                case PendingChangesItemStatus.Added:
                    return true;
                case PendingChangesItemStatus.Copied:
                    return true;
                case PendingChangesItemStatus.Missing:
                    return true;
                case PendingChangesItemStatus.Deleted:
                    return true;
                case PendingChangesItemStatus.Replaced:
                    return true;
                case PendingChangesItemStatus.Modified:
                    return true;
                case PendingChangesItemStatus.Merged:
                    return true;
                case PendingChangesItemStatus.Conflicted:
                    return true;
                case PendingChangesItemStatus.Ignored:
                    return false;
                case PendingChangesItemStatus.Obstructed:
                    return true;
                case PendingChangesItemStatus.External:
                    return true;
                case PendingChangesItemStatus.Incomplete:
                    return true;
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Orders a root's contents as directories followed by their own files, with files sitting
        /// directly in the root last. A null other sorts first, since this compares greater.
        /// Example with C:\wc and C:\wc\sub as directory items: C:\wc, C:\wc\sub, C:\wc\sub\x.cs,
        /// C:\wc\a.txt. Each directory is its own group key, x.cs groups under sub, and a.txt has
        /// no key, so it compares greater than any keyed item.
        /// </summary>
        public int CompareTo(IPendingChangesItemViewModel other)
        {
            if (other == null)
                return 1;

            // Items from different roots are separated first, by root path.
            var thisRoot = GetRoot(this);
            var otherRoot = GetRoot(other);
            var rootResult = ComparePaths(thisRoot.Path, otherRoot.Path);
            if (rootResult != 0)
                return rootResult;

            // The grouping key is the item itself for a directory and the containing directory for
            // a file. A file directly in a root gets null instead.
            var thisParent = FindActualParent(this);
            var otherParent = FindActualParent(other);

            if (thisParent != null && otherParent != null)
            {
                // Groups sort by directory path, so a directory's own files (key C:\wc\sub)
                // precede a nested directory such as C:\wc\sub\deep, whose key is longer. Within a
                // group the directory precedes its files because its path is a prefix of theirs.
                var parentResult = ComparePaths(thisParent.Path, otherParent.Path);
                if (parentResult != 0)
                    return parentResult;

                return ComparePaths(this.Path, other.Path);
            }

            // Keyed items come before root-level files, which gather at the end of their root.
            if (thisParent != null)
                return -1;
            if (otherParent != null)
                return 1;

            return ComparePaths(this.Path, other.Path);

            IPendingChangesItemViewModel GetRoot(IPendingChangesItemViewModel item)
            {
                if (!item.IsRoot)
                    return item.Root;
                return item;
            }

            int ComparePaths(string path1, string path2)
            {
                // InvariantCulture is a linguistic, culture-independent comparison, not an ordinal
                // one, so case and punctuation follow its collation rules.
                return string.Compare(path1, path2, StringComparison.InvariantCulture);
            }

            static IPendingChangesItemViewModel FindActualParent(IPendingChangesItemViewModel item)
            {
                switch (item.Type)
                {
                    case PendingChangesItemType.Directory:
                        return item;
                    case PendingChangesItemType.File:
                        return item.Parent.IsRoot ? null : item.Parent;
                }

                throw new InvalidOperationException();
            }
        }
    }
}
