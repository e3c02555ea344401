/*
 * Wraps one item of a Visual Studio hierarchy as the pair of its IVsHierarchy and item id, and
 * reads its properties through that hierarchy. Root lookups reuse the same hierarchy with
 * VSConstants.VSITEMID_ROOT.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.VSIP;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    class HierarchyItem : PriveLix.VS.Interface.IHierarchyItem
    {
        readonly IVsHierarchy hierarchy;
        readonly uint itemid;

        internal HierarchyItem(IVsHierarchy hierarchy, uint itemid)
        {
            this.hierarchy = hierarchy;
            this.itemid = itemid;
        }

        #region IHierarchyItem Members

        public IVsHierarchy Hierarchy
        {
            get { return hierarchy; }
        }

        public uint ItemId
        {
            get { return itemid; }
        }

        public IHierarchyItem GetRoot()
        {
            return new HierarchyItem(hierarchy, VSConstants.VSITEMID_ROOT);
        }

        public bool IsRoot()
        {
            return (itemid == VSConstants.VSITEMID_ROOT);
        }

        #endregion

        /// <summary>
        /// Returns true only when GetProperty reports success and the returned object is a T. For
        /// example, asking for a string when the hierarchy hands back an int yields false and
        /// default(T), not an exception.
        /// </summary>
        public bool TryGetProperty<T>(int propid, out T value)
        {
            if (ErrorHandler.Succeeded(hierarchy.GetProperty(itemid, propid, out object obj)) && obj is T typed)
            {
                value = typed;
                return true;
            }

            value = default(T);
            return false;
        }

        public bool TryGetGuidProperty(int propid, out System.Guid guid)
        {
            return ErrorHandler.Succeeded(hierarchy.GetGuidProperty(itemid, propid, out guid));
        }

        /// <summary>
        /// Same result as GetRoot, but usable before any item instance exists.
        /// </summary>
        internal static HierarchyItem Root(IVsHierarchy hierarchy)
        {
            return new HierarchyItem(hierarchy, VSConstants.VSITEMID_ROOT);
        }
    }
}
