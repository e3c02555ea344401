/*
 * Passes a window handle and a copied UTF-16 string to a native routine, returning true when it
 * reports nonzero.
 */
using System;
using System.Runtime.InteropServices;

namespace PriveLix.VS.Interop {
	public class ActiveAccessibilityInterop {
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool OpenMainMenu(IntPtr hwnd, string name) {
      IntPtr lpOleStr = Marshal.StringToHGlobalUni(name);
      int nVsResult = Module1.bgm((HWND__*) hwnd.ToPointer(), (char*) lpOleStr.ToPointer());
      // Unmanaged memory isn't garbage-collected, so the copy is freed right after the call.
      Marshal.FreeHGlobal(lpOleStr);

      return (nVsResult != 0);
    }
	}
}
