/*
 * Defines logical view GUIDs and fetches the code window behind an editor frame. GetCodeWindow
 * asks the frame's view for IVsCodeWindow and returns null whenever the view cannot supply it.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace PriveLix.VS
{
	internal class LogViewID
	{
		public static Guid Primary = Guid.Empty;
		public static Guid LOGVIEWID_ProjectSpecificEditor = new Guid("80a3471a-6b87-433e-a75a-9d461de0645f");
		public static Guid LOGVIEWID_Any = new Guid("ffffffff-ffff-ffff-ffff-ffffffffffff");
		public static Guid LOGVIEWID_TextView = new Guid("7651a703-06e5-11d1-8ebd-00a0c90f26ea");
	}

	public static class VsWindowFrameHelpers
	{
		public static IVsCodeWindow GetCodeWindow(IVsWindowFrame windowFrame)
		{
			Guid guid = typeof(IVsCodeWindow).GUID;
			IntPtr ptr;
			int hr = windowFrame.QueryViewInterface(ref guid, out ptr);
			// A failed HRESULT or a null pointer returns null instead of throwing, unlike the
			// solution tree helpers.
			if (!Microsoft.VisualStudio.VSIP.NativeMethods.Succeeded(hr) || (ptr == IntPtr.Zero))
				return null;

			IVsCodeWindow codeWindow = System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(ptr) as IVsCodeWindow;
			// The wrapper keeps its own reference, so the raw pointer is released right away; the
			// as-cast yields null rather than throwing.
			System.Runtime.InteropServices.Marshal.Release(ptr);

			return codeWindow;
		}
	}
}
