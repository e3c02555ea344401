/*
 * Turns the data of a drag-and-drop into file paths. ExtractItemPaths asks the data object for
 * each registered project format in turn through GetDropInfo. A project-format block is parsed
 * into reference strings, which the solution then resolves into document paths, while a plain file
 * drop is read with DragQueryFile. The format ids are set once in the static constructor, and
 * ExtractItemPaths frees the global block it obtained whichever branch returns.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.Utils;

namespace PriveLix.VS
{
	internal class DataObjectHelper
	{
		private const int S_OK = 0;

		internal static readonly ushort CF_VSREFPROJECTS;
		internal static readonly ushort CF_VSSTGPROJECTS;
		internal static readonly ushort CF_VSREFPROJECTITEMS;
		internal static readonly ushort CF_VSSTGPROJECTITEMS;
		internal static readonly ushort CF_HDROP;

		static DataObjectHelper()
		{
			CF_VSREFPROJECTS = 0;
			CF_VSSTGPROJECTS = 0;
			CF_VSREFPROJECTITEMS = 0;
			CF_VSSTGPROJECTITEMS = 0;
			// CF_HDROP is a predefined clipboard format, so it is assigned directly instead of
			// being registered by name like the four project formats below.
			CF_HDROP = 15;

			CF_VSREFPROJECTS = Win32.RegisterClipboardFormat("CF_VSREFPROJECTS");
			CF_VSSTGPROJECTS = Win32.RegisterClipboardFormat("CF_VSSTGPROJECTS");
			CF_VSREFPROJECTITEMS = Win32.RegisterClipboardFormat("CF_VSREFPROJECTITEMS");
			CF_VSSTGPROJECTITEMS = Win32.RegisterClipboardFormat("CF_VSSTGPROJECTITEMS");
		}

		/// <summary>
		/// Returns the HGLOBAL handle in the given format, or IntPtr.Zero when the format is not
		/// offered, GetData throws, or the data comes in another medium; the caller must free a
		/// nonzero handle.
		/// </summary>
		private static IntPtr GetDropInfo(Microsoft.VisualStudio.OLE.Interop.IDataObject dataObject, ushort cfFormat)
		{
			FORMATETC[] format = new FORMATETC[1];
			format[0].ptd = IntPtr.Zero;
			format[0].dwAspect = (uint)DVASPECT.DVASPECT_CONTENT;
			format[0].lindex = -1;
			format[0].tymed = (uint)TYMED.TYMED_HGLOBAL;
			format[0].cfFormat = cfFormat;

			int queryResult = dataObject.QueryGetData(format);

			if (queryResult != S_OK)
			{
				return IntPtr.Zero;
			}

			STGMEDIUM[] medium = new STGMEDIUM[1];

			try
			{
				dataObject.GetData(format, medium);
			}
			catch
			{
				return IntPtr.Zero;
			}

			if (medium[0].tymed != (uint)TYMED.TYMED_HGLOBAL)
			{
				//Not TYMED_HGLOBAL pointer
				return IntPtr.Zero;
			}

			IntPtr result = medium[0].unionmember;
			return result;
		}

		public static string[] ExtractItemPaths(Microsoft.VisualStudio.OLE.Interop.IDataObject dataObject, IVsSolution solution)
		{
			IntPtr dragInfo = IntPtr.Zero;

			try
			{
				// Item formats are tried before project formats, storage before reference, and the
				// first one found wins; a plain file drop is tried only if all four fail.
				dragInfo = GetDropInfo(dataObject, CF_VSSTGPROJECTITEMS);

				if (dragInfo == IntPtr.Zero)
				{
					dragInfo = GetDropInfo(dataObject, CF_VSREFPROJECTITEMS);
				}

				if (dragInfo == IntPtr.Zero)
				{
					dragInfo = GetDropInfo(dataObject, CF_VSREFPROJECTS);
				}

				if (dragInfo == IntPtr.Zero)
				{
					dragInfo = GetDropInfo(dataObject, CF_VSSTGPROJECTS);
				}

				if (dragInfo != IntPtr.Zero)
				{
					string[] itemsRefs = ExtractItemRefs(dragInfo);
					string[] itemsPaths = ExtractItemPaths(itemsRefs, solution);
					return itemsPaths;
				}

				dragInfo = GetDropInfo(dataObject, CF_HDROP);

				if (dragInfo != IntPtr.Zero)
				{
					string[] itemsPaths = ExtractDropItemsPaths(dragInfo);
					return itemsPaths;
				}
			}
			finally
			{
				if (dragInfo != IntPtr.Zero)
				{
					System.Runtime.InteropServices.Marshal.FreeHGlobal(dragInfo);
				}
			}

			// null, not an empty array, means no known format was present.
			return null;
		}

		private static string[] ExtractDropItemsPaths(IntPtr hDropInfo)
		{
			// Passing uint.MaxValue as the index makes DragQueryFile return the number of files
			// instead of a name.
			uint filesCount = Win32.DragQueryFile(hDropInfo, uint.MaxValue, null, 0);
			List<string> result = new List<string>();

			for (uint i = 0; i < filesCount; i++)
			{
				uint charCount = Win32.DragQueryFile(hDropInfo, i, null, 0);

				// The length query leaves out the terminating null, so one slot is added: a
				// 10-character path gets an 11-char buffer and is cut at the returned count of 10.
				char[] path = new char[charCount + 1];
				uint actualCharCount = Win32.DragQueryFile(hDropInfo, i, path, charCount + 1);
				string filePath = new string(path, 0, (int)actualCharCount);
				result.Add(filePath);
			}

			return result.ToArray();
		}

		private static string[] ExtractItemRefs(IntPtr hDropInfo)
		{
			IntPtr pDropInfo = Win32.GlobalLock(hDropInfo);

			if (pDropInfo == IntPtr.Zero)
			{
				return new string[0];
			}

			try
			{
				IntPtr lpFileList = IntPtr.Zero;
				_DROPFILES df = (_DROPFILES)System.Runtime.InteropServices.Marshal.PtrToStructure(pDropInfo, typeof(_DROPFILES));

				// Only UTF-16 lists are parsed; an ANSI list throws, and the finally block still
				// unlocks the handle.
				if (df.fWide != 0)
				{
					lpFileList = new IntPtr(pDropInfo.ToInt64() + df.pFiles);
				}
				else
				{
					throw new Exception("Only wide strings are supported.");
				}

				List<string> refs = new List<string>();

				// The list is a run of null-terminated strings ended by an empty one, so a zero
				// first char stops the loop; after reading "ab" the pointer moves (2 + 1) * 2 = 6
				// bytes.
				while (System.Runtime.InteropServices.Marshal.ReadInt16(lpFileList) != 0)
				{
					string str = System.Runtime.InteropServices.Marshal.PtrToStringUni(lpFileList);
					lpFileList = new IntPtr(lpFileList.ToInt64() + (str.Length + 1) * 2);

					refs.Add(str);
				}

				return refs.ToArray();
			}
			finally
			{
				Win32.GlobalUnlock(hDropInfo);
			}
		}

		private static string[] ExtractItemPaths(string[] itemsRefs, IVsSolution solution)
		{
			List<string> result = new List<string>();

			foreach (string itemRef in itemsRefs)
			{
				IVsHierarchy hierarchy = null;
				uint itemId;
				string reason;
				// References that fail to resolve, or whose hierarchy is not a project, are
				// skipped silently, so the result can be shorter than the input.
				int hr = solution.GetItemOfProjref(itemRef, out hierarchy, out itemId, out reason, null);

				IVsProject project = VsHierachyHelpers.TryCastToVsProject(hierarchy);
				if (hr == S_OK && project != null)
				{
					string itemPath = null;
					hr = project.GetMkDocument(itemId, out itemPath);

					if (hr == S_OK && itemPath != null)
					{
						result.Add(itemPath);
					}
				}
			}

			return result.ToArray();
		}

		// Defined as a structure by Win32 API
		internal struct _DROPFILES
		{
			/// <summary>
			/// Byte offset from the start of the structure to the first file name.
			/// </summary>
			public int pFiles;
			public int X;
			public int Y;
			public int fNC;
			/// <summary>
			/// Nonzero when the file names are UTF-16.
			/// </summary>
			public int fWide;
		}
	}
}
