/*
 * Wraps the solution tree tool window. It finds the window through the shell and reads the current
 * single or multiple selection as hierarchy and item-id pairs. Each pair becomes a
 * SelectedItemInfo that carries a path and an item kind. GetSelection and GetSelectedProjectInfo
 * start from the live selection, GetItemChilds walks the tree below an item, and SelectItem moves
 * the selection to a given item. Failed HRESULTs from the window and selection calls are turned
 * into exceptions by ThrowOnFailure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.Core;
using PriveLix.VS.Interface;


namespace PriveLix.VS
{
	internal class SolutionExplorer : ISolutionExplorer
	{
		private readonly IVsUIShell uiShell;

		public SolutionExplorer(IVsUIShell uiShell)
		{
			this.uiShell = uiShell;
		}

		private IVsWindowFrame GetSolutionExplorerFrame()
		{
			IVsWindowFrame windowFrame;
			int hr = uiShell.FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fForceCreate, ref solutionExplorerGuid, out windowFrame);
			Microsoft.VisualStudio.VSIP.NativeMethods.ThrowOnFailure(hr);

			return windowFrame;
		}

		private IVsUIHierarchyWindow GetSolutionExplorer()
		{
			IVsWindowFrame windowFrame = GetSolutionExplorerFrame();

			int hr;
			IntPtr ptrHierarchyWindow = IntPtr.Zero;
			hr = windowFrame.QueryViewInterface(ref vsUiHierarchyWindowGuid, out ptrHierarchyWindow);
			Microsoft.VisualStudio.VSIP.NativeMethods.ThrowOnFailure(hr);

			IVsUIHierarchyWindow hierarchyWindow = (IVsUIHierarchyWindow)Marshal.GetObjectForIUnknown(ptrHierarchyWindow);
			// GetObjectForIUnknown gives the runtime wrapper its own reference, so the raw pointer
			// returned by QueryViewInterface is released at once to balance it.
			Marshal.Release(ptrHierarchyWindow);

			return hierarchyWindow;
		}

		private static VSITEMSELECTION[] GetSelectedHierarchy(IVsUIHierarchyWindow hierarchyWindow)
		{
			int hr;

			// Retrieve the current selection from the current hierarchy.
			IntPtr ppHierCurrent = IntPtr.Zero;
			uint pitemidCurrent = 0;
			IVsMultiItemSelect ppMISCurrent = null;
			// The multi-select object is checked first below; only when it is absent is the single
			// hierarchy and item id used.
			hr = hierarchyWindow.GetCurrentSelection(out ppHierCurrent, out pitemidCurrent, out ppMISCurrent);
			Microsoft.VisualStudio.VSIP.NativeMethods.ThrowOnFailure(hr);


			IVsHierarchy pHierCurrent = null;
			if (ppHierCurrent != IntPtr.Zero)
			{
				// If there is not currently a selection (including no project or solution)
				// then ppHierCurrent is NULL (== Marshal.GetObjectForIUnknown(ppHierCurrent)).
				pHierCurrent = (IVsHierarchy)Marshal.GetObjectForIUnknown(ppHierCurrent);
				Marshal.Release(ppHierCurrent);
			}

			// multi-selection
			if (ppMISCurrent != null)
			{
				// What Items are Selected
				uint pcItems; int pfSingleHier;
				hr = ppMISCurrent.GetSelectionInfo(out pcItems, out pfSingleHier);
				Microsoft.VisualStudio.VSIP.NativeMethods.ThrowOnFailure(hr);

				if (pcItems == 0)
					return new VSITEMSELECTION[0];

				VSITEMSELECTION[] VSItemSelections = new VSITEMSELECTION[pcItems];
				// Fetches all pcItems entries, starting at index 0, into an array of exactly that
				// size.
				hr = ppMISCurrent.GetSelectedItems(0, pcItems, VSItemSelections);
				Microsoft.VisualStudio.VSIP.NativeMethods.ThrowOnFailure(hr);


				return VSItemSelections;
			}

			// single selection
			if (pHierCurrent != null)
			{
				// Packs a single selection into a one-element array, so callers treat both cases
				// the same way.
				VSITEMSELECTION[] VSItemSelections = new VSITEMSELECTION[1];
				VSItemSelections[0].pHier = pHierCurrent;
				VSItemSelections[0].itemid = pitemidCurrent;

				return VSItemSelections;
			}

			// With nothing selected, the result is an empty array, never null.
			return new VSITEMSELECTION[0];
		}

		private static SelectedItemInfo GetItemInfo(IVsHierarchy hierarchy, UInt32 itemid)
		{
			// Items whose hierarchy is not an IVsProject yield null, and GetSelection drops them.
			IVsProject vsProject = VsHierachyHelpers.TryCastToVsProject(hierarchy);
			if (vsProject == null)
				return null;

			string path; vsProject.GetMkDocument(itemid, out path);

			if (itemid == VSConstants.VSITEMID_ROOT)
			{
				string itemPath;

				// A project root whose moniker is not a file path, as judged by
				// Utils.IsNonFileMoniker, is reported with its project directory instead.
				if (!string.IsNullOrEmpty(path) && Utils.IsNonFileMoniker(path))
					itemPath = VsHierachyHelpers.GetProjectDir(hierarchy);
				else
					itemPath = path;


				return new SelectedItemInfo(itemPath, ItemType.Project, hierarchy, itemid);
			}


			Guid itemType;
			// The item kind comes from the type GUID first and from the disk only as a fallback.
			// For example, an item with no recognised GUID whose path is an existing folder
			// becomes Directory. If neither a file nor a folder exists there, it stays Undefined.
			hierarchy.GetGuidProperty(itemid, (int)__VSHPROPID.VSHPROPID_TypeGuid, out itemType);

			ItemType itemKind = ItemType.Undefined;
			if (itemType == Microsoft.VisualStudio.VSIP.NativeMethods.GUID_ItemType_PhysicalFile)
				itemKind = ItemType.File;
			else if (itemType == Microsoft.VisualStudio.VSIP.NativeMethods.GUID_ItemType_PhysicalFolder)
				itemKind = ItemType.Directory;
			else if (itemType == Microsoft.VisualStudio.VSIP.NativeMethods.GUID_ItemType_VirtualFolder)
				itemKind = ItemType.VirtualFolder;
			else if (itemType == Microsoft.VisualStudio.VSIP.NativeMethods.GUID_ItemType_SubProject)
				itemKind = ItemType.SubProject;
			else if (File.Exists(path))
				itemKind = ItemType.File;
			else if (Directory.Exists(path))
				itemKind = ItemType.Directory;

			return new SelectedItemInfo(path, itemKind, hierarchy, itemid);
		}

		public SolutionExplorerSelection GetSelection()
		{
			VSITEMSELECTION[] vsItemsSelection = GetSelectedHierarchy(GetSolutionExplorer());

			List<SelectedItemInfo> items = new List<SelectedItemInfo>();

			foreach (VSITEMSELECTION x in vsItemsSelection)
			{
				SelectedItemInfo i = GetItemInfo(x.pHier, x.itemid);
				if (i != null)
					items.Add(i);
			}

			return new SolutionExplorerSelection(items.ToArray());
		}

		public ProjectInfo GetSelectedProjectInfo()
		{
			VSITEMSELECTION[] vsItemsSelection = GetSelectedHierarchy(GetSolutionExplorer());

			if (vsItemsSelection == null || vsItemsSelection.Length == 0)
				return null;

			// Only the first selected entry is used, so a selection spanning several projects
			// reports whichever project comes first.
			IVsHierarchy hierarchy = vsItemsSelection[0].pHier;
			if (hierarchy == null)
				return null;

			return VsHierachyHelpers.GetProjectInfo(hierarchy);
		}

		public SelectedItemInfo[] GetItemChilds(SelectedItemInfo root)
		{
			List<SelectedItemInfo> childs = new List<SelectedItemInfo>();

			// The cast requires root to wrap an IVsHierarchy; any other object throws
			// InvalidCastException.
			IVsHierarchy hierarchy = (IVsHierarchy)root.Hierarchy;

			object value = null;
			int hr = hierarchy.GetProperty(root.ItemId, (int)__VSHPROPID.VSHPROPID_FirstChild, out value);
			// Walks FirstChild and then NextSibling, recursing into each child before its next
			// sibling, so the result is depth-first pre-order. The walk ends on a failed call or
			// on VSITEMID_NIL.
			while (hr == VSConstants.S_OK && VsHierachyHelpers.CastItemId(value) != VSConstants.VSITEMID_NIL)
			{
				uint item = VsHierachyHelpers.CastItemId(value);
				SelectedItemInfo i = GetItemInfo(hierarchy, item);
				childs.Add(i);
				childs.AddRange(GetItemChilds(i));

				hr = hierarchy.GetProperty(item, (int)__VSHPROPID.VSHPROPID_NextSibling, out value);

			}

			return childs.ToArray();
		}


		public void Activate()
		{
			IVsWindowFrame vsSolutionExplorerFrame = GetSolutionExplorerFrame();
			if (vsSolutionExplorerFrame != null)
			{
				vsSolutionExplorerFrame.Show();
			}
		}

		public bool SelectItem(IHierarchyItem item)
		{
			// Only the concrete HierarchyItem type is accepted; any other IHierarchyItem throws
			// InvalidCastException.
			return SelectItemImpl((HierarchyItem)item);
		}

		private bool SelectItemImpl(HierarchyItem item)
		{
			IVsUIHierarchyWindow solutionExplorer = GetSolutionExplorer();
			IVsUIHierarchy vsUiHierarchy = item.Hierarchy as IVsUIHierarchy;
			if (vsUiHierarchy == null)
				return false;

			// ExpandItem with EXPF_SelectItem moves the selection to the item. Reading
			// HIS_Selected back then confirms whether the selection actually took effect.
			int hr = solutionExplorer.ExpandItem(vsUiHierarchy, item.ItemId, EXPANDFLAGS.EXPF_SelectItem);
			Microsoft.VisualStudio.VSIP.NativeMethods.ThrowOnFailure(hr);

			uint result;
			hr = solutionExplorer.GetItemState(vsUiHierarchy, item.ItemId, (uint)__VSHIERARCHYITEMSTATE.HIS_Selected, out result);
			Microsoft.VisualStudio.VSIP.NativeMethods.ThrowOnFailure(hr);

			if ((result & (uint)__VSHIERARCHYITEMSTATE.HIS_Selected) != 0)
				return true;

			return false;

		}

		#region COM GUIDs

		/// <summary>
		/// Tool-window GUID passed to FindToolWindow to locate the solution tree window.
		/// </summary>
		static Guid solutionExplorerGuid = new Guid("{3AE79031-E1BC-11D0-8F78-00A0C9110057}");
		/// <summary>
		/// Both GUIDs are assignable static fields rather than readonly ones, because they are
		/// passed by ref to the COM calls.
		/// </summary>
		static Guid vsUiHierarchyWindowGuid = typeof(IVsUIHierarchyWindow).GUID;

		#endregion
	}
}
