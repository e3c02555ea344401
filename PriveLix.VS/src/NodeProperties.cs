/*
 * Answers questions about one file or directory of a project, identified by its document path. The
 * factory methods fix whether the node is a directory. On first use, the hierarchy item is found
 * through IsDocumentInProject and cached. Item-level values (hidden, link, non-member, shared,
 * item type GUID) are read from that item and are null when the document is not in the project or
 * the property cannot be read. Project-level values (project type GUID, virtual flags,
 * capabilities) come from the hierarchy root or the solution. IsSpecialFile starts false, and only
 * SetIsSpecialFile turns it on.
 */
namespace PriveLix.VS
{
    using System;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell.Interop;
    using VSInterop = Microsoft.VisualStudio.Shell.Interop;
    using VsVirtualProjectFlags = Microsoft.VisualStudio.Shell.Interop.__VSADDVPFLAGS;
    using PriveLix.VS.Interface;

    public class NodeProperties : INodeProperties
    {
        /// <summary>
        /// Hierarchy property ids passed to TryGetProperty, on the item for the Is* values and on
        /// the root for the capabilities string.
        /// </summary>
        private const int IsHiddenItemPropertyId = -2043;
        private const int IsLinkFilePropertyId = -2074;
        private const int IsNonMemberItemPropertyId = -2044;
        private const int IsSharedItemPropertyId = -2142;
        private const int IsSharedFolderPropertyId = -2148;
        private const int ProjectCapabilitiesPropertyId = -2124;

        private readonly IVsSolution solution;
        private readonly IVsProject project;
        private readonly string mkDocument;
        /// <summary>
        /// Lazy runs GetHierarchyItem at most once and caches its result, including null for a
        /// document that is not in the project. With the default Lazy mode, an exception thrown by
        /// the lookup is also cached and rethrown on every later access.
        /// </summary>
        private readonly Lazy<HierarchyItem> hierarchyItem;

        public static NodeProperties CreateFileProperties(IVsSolution solution, IVsProject project, string mkDocument)
        {
            return new NodeProperties(solution, project, mkDocument, false);
        }

        public static NodeProperties CreateDirProperties(IVsSolution solution, IVsProject project, string mkDocument)
        {
            return new NodeProperties(solution, project, mkDocument, true);
        }

        private NodeProperties(IVsSolution solution, IVsProject project, string mkDocument, bool isDir)
        {
            this.solution = solution;
            this.project = project;
            this.mkDocument = mkDocument;
            this.hierarchyItem = new Lazy<HierarchyItem>(this.GetHierarchyItem);

            this.IsDir = isDir;
            this.IsSpecialFile = false;
        }

        public bool IsDir { get; }
        public bool IsSpecialFile { get; private set; }
        /// <summary>
        /// These are tri-state. Null means the item was not found or the property could not be
        /// read, which is different from false.
        /// </summary>
        public bool? IsHiddenItem => this.GetProperty<bool>(IsHiddenItemPropertyId);
        public bool? IsLinkFile => this.GetProperty<bool>(IsLinkFilePropertyId);
        public bool? IsNonMemberItem => this.GetProperty<bool>(IsNonMemberItemPropertyId);
        public bool? IsSharedItem => this.GetProperty<bool>(IsSharedItemPropertyId);
        public bool? IsSharedFolder => this.GetProperty<bool>(IsSharedFolderPropertyId);

        public Guid? ItemTypeGuid
        {
            get
            {
                var hierarchyItem = this.hierarchyItem.Value;

                if (hierarchyItem == null)
                    return null;

                if (hierarchyItem.TryGetGuidProperty((int)__VSHPROPID.VSHPROPID_TypeGuid, out var guid))
                    return guid;

                return null;
            }
        }

        public Guid? ProjectTypeGuid
        {
            get
            {
                var hierarchyItem = this.hierarchyItem.Value;

                if (hierarchyItem == null)
                    return null;

                // Reads the project type from the hierarchy root rather than from the item itself.
                // It still returns null when the document is not in the project, because the root
                // is reached through the item.
                var root = (HierarchyItem)hierarchyItem.GetRoot();
                if (root.TryGetGuidProperty((int)__VSHPROPID.VSHPROPID_TypeGuid, out var guid))
                    return guid;

                return null;
            }
        }

        public VsVirtualProjectFlags? VirtualProjectFlags
        {
            get
            {
                // Does not need the item lookup. It returns null when the project is not an
                // IVsHierarchy or when the solution returns anything other than exactly S_OK.
                if (this.project is IVsHierarchy hierarchy)
                {
                    if (this.solution.GetVirtualProjectFlags(hierarchy, out var flags) == VSConstants.S_OK)
                    {
                        return (VsVirtualProjectFlags)flags;
                    }
                }
                return null;
            }
        }

        public ProjectCapabilities ProjectCapabilities
        {
            get
            {
                // Bypasses the lazy item and reads the capabilities string from the hierarchy root
                // directly, so it works even for a path that is not in the project.
                if (this.project is IVsHierarchy hierarchy)
                {
                    var root = HierarchyItem.Root(hierarchy);

                    if (root.TryGetProperty(ProjectCapabilitiesPropertyId, out string capabilitiesString))
                        return ProjectCapabilities.FromCapabilityString(capabilitiesString);
                }
                return null;
            }
        }

        public void SetIsSpecialFile()
        {
            this.IsSpecialFile = true;
        }

        /// <summary>
        /// The struct constraint allows the result to be a nullable T, so "not available" is
        /// reported as null instead of default(T).
        /// </summary>
        private T? GetProperty<T>(int propid) where T : struct
        {
            var hierarchyItem = this.hierarchyItem.Value;

            if (hierarchyItem == null)
                return null;

            if (hierarchyItem.TryGetProperty(propid, out T value))
                return value;

            return null;
        }

        private HierarchyItem GetHierarchyItem()
        {
            if (this.project != null)
            {
                // A failing HRESULT throws, and through Lazy that exception is cached. The
                // one-element priority array is required by the call but its value is discarded. A
                // nonzero found flag means the document belongs to the project.
                ErrorHandler.ThrowOnFailure(this.project.IsDocumentInProject(this.mkDocument, out var found, new VSDOCUMENTPRIORITY[1], out var itemId));
                if (found != 0)
                {
                    // A project object that does not also implement IVsHierarchy yields no item,
                    // so every item-level property then returns null.
                    if (this.project is IVsHierarchy hierarchy)
                    {
                        return new HierarchyItem(hierarchy, itemId);
                    }
                }
            }

            return null;
        }
    }
}
