/*
 * Replaces the given hierarchy and item id with the nested hierarchy and its own item id when the
 * item hosts one, such as a sub-project node.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace PriveLix.VS
{
	public class HierarchyItemNormalId
	{
		public IVsHierarchy Hierarchy;
		public UInt32 ItemId;

		public HierarchyItemNormalId(IVsHierarchy hierarchy, UInt32 itemId)
		{
			this.Hierarchy = hierarchy;
			this.ItemId = itemId;

			IntPtr ptr; UInt32 itemid;
			Guid guid = typeof(IVsHierarchy).GUID;
			int hr = Hierarchy.GetNestedHierarchy(ItemId, ref guid, out ptr, out itemid);
			// If the call fails, returns no pointer or gives VSITEMID_NIL, the outer pair passed
			// in is kept.
			if (hr == VSConstants.S_OK && ptr != IntPtr.Zero && itemid != VSConstants.VSITEMID_NIL)
			{
				this.Hierarchy = (IVsHierarchy)Marshal.GetObjectForIUnknown(ptr);
				this.ItemId = itemid;
			}
			if (ptr != IntPtr.Zero)
				Marshal.Release(ptr);
		}
	}
}
