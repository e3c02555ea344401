/*
 * Gives managed callers static access to native text-buffer operations. Each method casts the
 * IntPtr it receives to an IUnknown pointer, hands it and its other arguments to a matching
 * Module.Native function, and returns that function's int status unchanged. Out and ref parameters
 * are filled by the native call. The two methods that take a string copy it into unmanaged UTF-16
 * memory for the duration of the call and free it afterwards.
 */
using System;
using System.Runtime.InteropServices;

namespace PriveLix.VS.Interop
{
  /// <summary>
  /// Holds no state, so each method's result depends only on its arguments and the native buffer.
  /// </summary>
  public class TextBufferInterop
  {
    //
    // Summary:
    //     Takes a read lock on the buffer.
    //
    unsafe public static int ReadLock(IntPtr buffer) {
      return Module.NativeReadLock((IUnknown*)buffer.ToPointer());
    }

    //
    // Summary:
    //     Releases a read lock on the buffer.
    //
    unsafe public static int ReadUnlock(IntPtr buffer) {
      return Module.NativeReadUnlock((IUnknown*)buffer.ToPointer());
    }

    //
    // Summary:
    //     Opens a compound action. Close the compound action by calling
    //     CloseCompoundAction.
    //
    // Parameters:
    //   name:
    //     A name for the compound action.
    //
    unsafe public static int OpenCompoundAction(IntPtr buffer, string name) {
      // Copies name into newly allocated unmanaged memory as null-terminated UTF-16, the layout
      // the ushort* parameter expects; a null name yields a zero pointer.
      IntPtr pName = Marshal.StringToHGlobalUni(name);
      int hResult = Module.NativeOpenCompoundAction((IUnknown*)buffer.ToPointer(), (ushort*)pName.ToPointer());
      // Freed as soon as the native call returns, so the native side can use the name only during
      // that call.
      Marshal.FreeHGlobal(pName);
      return hResult;
    }

    
    //
    // Summary:
    //     Closes an open compound action
    //
    unsafe public static int CloseCompoundAction(IntPtr buffer) {
      return Module.NativeCloseCompoundAction((IUnknown*)buffer.ToPointer());
    }

    //
    // Summary:
    //     Aborts an open compound action
    //
    unsafe public static int AbortCompoundAction(IntPtr buffer) {
      return Module.NativeAbortCompoundAction((IUnknown*)buffer.ToPointer());
    }

    unsafe public static int Navigate(IntPtr textManager, IntPtr buffer, int startLine, int startPos, int endLine, int endPos) {
      // Both handles are cast separately, so the text manager and the buffer must each be valid
      // native pointers.
      return Module.NativeNavigate((IUnknown*)textManager.ToPointer(), (IUnknown*)buffer.ToPointer(), startLine, startPos, endLine, endPos);
    }

    unsafe public static int CanReplaceLines(IntPtr buffer, int startLine, int startPos, int stopLine, int stopPos, int newLen) {
      // Only the range and the integer newLen go to the native call, and the method returns its
      // status.
      return Module.NativeCanReplaceLines((IUnknown*)buffer.ToPointer(), startLine, startPos, stopLine, stopPos, newLen);
    }

    unsafe public static int ReplaceTextLines(IntPtr buffer, int startLine, int startPos, int stopLine, int stopPos, string text) {
      // Follows the same pattern as OpenCompoundAction: the text exists in unmanaged memory only
      // until the free after the call.
      IntPtr pText = Marshal.StringToHGlobalUni(text);
      int hResult = Module.NativeReplaceTextLines((IUnknown*)buffer.ToPointer(), startLine, startPos, stopLine, stopPos, (ushort*)pText.ToPointer());
      Marshal.FreeHGlobal(pText);
      return hResult;
    }

    unsafe public static int GetLineCount(IntPtr buffer, out int lineCount) {
      return Module.NativeGetLineCount((IUnknown*)buffer.ToPointer(), out lineCount);
    }

    unsafe public static int GetLengthOfLine(IntPtr buffer, int line, out int length) {
      return Module.NativeGetLengthOfLine((IUnknown*)buffer.ToPointer(), line, out length);
    }

    unsafe public static int GetLine(IntPtr buffer, int line, out string text, out int eolType) {
      // Both the line text and its end-of-line type come back through out parameters set by the
      // native call.
      return Module.NativeGetLine((IUnknown*)buffer.ToPointer(), line, out text, out eolType);
    }

    unsafe public static int GetFileName(IntPtr buffer, out string fileName) {
      return Module.NativeGetFileName((IUnknown*)buffer.ToPointer(), out fileName);
    }

    unsafe public static int GetLangServiceID(IntPtr buffer, ref Guid langServiceId) {
      // The caller's Guid is passed by reference, so the native call both reads it and may
      // overwrite it.
      return Module.NativeGetLangServiceID((IUnknown*)buffer.ToPointer(), ref langServiceId);
    }

    unsafe public static int IsDiskFile(IntPtr buffer, out bool isDiskFile) {
      return Module.NativeIsDiskFile((IUnknown*)buffer.ToPointer(), out isDiskFile);
    }

    unsafe public static int GetEncoding(IntPtr buffer, out uint encodingFlags, out uint codePage) {
      // Returns the encoding flags and the code page as two separate out values, which the native
      // call fills.
      return Module.NativeGetEncoding((IUnknown*)buffer.ToPointer(), out encodingFlags, out codePage);
    }
  }
}
