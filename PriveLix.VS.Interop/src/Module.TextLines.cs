/*
 * Bridges native callers to a text buffer's managed COM interfaces. Each function turns the
 * IUnknown pointer into its runtime callable wrapper, casts it to IVsTextLines, IVsCompoundAction,
 * IVsTextManager or IVsUserData, and hands back that interface's HRESULT; text in comes as
 * null-terminated UTF-16 pointers and text out as managed strings. A read lock taken by
 * NativeReadLock is undone by NativeReadUnlock with the same flag, and a compound action opened
 * here is ended by the close or the abort call. The file name, disk-file and encoding queries all
 * go through GetUserData, and NativeIsDiskFile builds on NativeGetFileName.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;

/// <summary>
/// The text-buffer functions of the interop module: each takes the buffer's IUnknown, works on
/// its IVsTextLines (or IVsUserData / IVsCompoundAction) and returns the HRESULT.
/// </summary>
internal partial class Module {
  private static unsafe object ObjectOf(IUnknown* unknown) {
    return Marshal.GetObjectForIUnknown(new IntPtr(unknown));
  }

  private static unsafe IVsTextLines LinesOf(IUnknown* buffer) {
    return (IVsTextLines)ObjectOf(buffer);
  }

  public static unsafe int NativeReadLock(IUnknown* buffer) {
    return LinesOf(buffer).LockBufferEx((uint)BufferLockFlags.BLF_READ);
  }

  public static unsafe int NativeReadUnlock(IUnknown* buffer) {
    return LinesOf(buffer).UnlockBufferEx((uint)BufferLockFlags.BLF_READ);
  }

  public static unsafe int NativeOpenCompoundAction(IUnknown* buffer, ushort* name) {
    // The action name is read from the pointer up to its null terminator.
    return ((IVsCompoundAction)ObjectOf(buffer)).OpenCompoundAction(Marshal.PtrToStringUni(new IntPtr(name)));
  }

  public static unsafe int NativeCloseCompoundAction(IUnknown* buffer) {
    return ((IVsCompoundAction)ObjectOf(buffer)).CloseCompoundAction();
  }

  public static unsafe int NativeAbortCompoundAction(IUnknown* buffer) {
    return ((IVsCompoundAction)ObjectOf(buffer)).AbortCompoundAction();
  }

  public static unsafe int NativeNavigate(IUnknown* textManager, IUnknown* buffer, int startLine, int startPos, int endLine, int endPos) {
    // Held in a local because NavigateToLineAndColumn takes the view id by ref.
    Guid logicalView = VSConstants.LOGVIEWID_Primary;
    return ((IVsTextManager)ObjectOf(textManager)).NavigateToLineAndColumn(LinesOf(buffer), ref logicalView, startLine, startPos, endLine, endPos);
  }

  public static unsafe int NativeCanReplaceLines(IUnknown* buffer, int startLine, int startPos, int stopLine, int stopPos, int newLen) {
    return LinesOf(buffer).CanReplaceLines(startLine, startPos, stopLine, stopPos, newLen);
  }

  public static unsafe int NativeReplaceTextLines(IUnknown* buffer, int startLine, int startPos, int stopLine, int stopPos, ushort* text) {
    // The string is built only to count UTF-16 characters up to the terminator; ReplaceLines reads
    // the text from the original pointer, and the changed span it writes into the one-element
    // array is not used.
    int length = Marshal.PtrToStringUni(new IntPtr(text)).Length;
    return LinesOf(buffer).ReplaceLines(startLine, startPos, stopLine, stopPos, new IntPtr(text), length, new TextSpan[1]);
  }

  public static unsafe int NativeGetLineCount(IUnknown* buffer, out int lineCount) {
    return LinesOf(buffer).GetLineCount(out lineCount);
  }

  public static unsafe int NativeGetLengthOfLine(IUnknown* buffer, int line, out int length) {
    return LinesOf(buffer).GetLengthOfLine(line, out length);
  }

  public static unsafe int NativeGetLine(IUnknown* buffer, int line, out string text, out int eolType) {
    IVsTextLines lines = LinesOf(buffer);
    LINEDATA[] lineData = new LINEDATA[1];
    // The outputs are set first so a failed GetLineData leaves null text and end-of-line type 0.
    text = null;
    eolType = 0;
    int hr = lines.GetLineData(line, lineData, new MARKERDATA[1]);
    if (hr < 0)
      return hr;
    // An empty line skips the pointer read; otherwise exactly iLength characters are copied, so
    // for "abc" followed by CR LF the text is "abc" and the line end is reported only through
    // iEolType.
    text = lineData[0].iLength == 0 ? string.Empty : Marshal.PtrToStringUni(lineData[0].pszText, lineData[0].iLength);
    eolType = (int)lineData[0].iEolType;
    // The text is copied above before the buffer's line data is released.
    lines.ReleaseLineData(lineData);
    return hr;
  }

  private static unsafe int GetUserData(IUnknown* buffer, Guid key, out object value) {
    value = null;
    IVsUserData userData = ObjectOf(buffer) as IVsUserData;
    // A buffer without IVsUserData gives E_NOINTERFACE with a null value.
    return userData == null ? VSConstants.E_NOINTERFACE : userData.GetData(ref key, out value);
  }

  public static unsafe int NativeGetFileName(IUnknown* buffer, out string fileName) {
    int hr = GetUserData(buffer, VSConstants.VsTextBufferUserDataGuid.VsBufferMoniker_guid, out object moniker);
    // A moniker that is not a string gives a null file name even when the HRESULT succeeded.
    fileName = moniker as string;
    return hr;
  }

  public static unsafe int NativeGetLangServiceID(IUnknown* buffer, ref Guid langServiceId) {
    return LinesOf(buffer).GetLanguageServiceID(out langServiceId);
  }

  /// <summary>
  /// A buffer is a disk file when its moniker names an existing file.
  /// </summary>
  public static unsafe int NativeIsDiskFile(IUnknown* buffer, out bool isDiskFile) {
    int hr = NativeGetFileName(buffer, out string fileName);
    // A failed lookup, an empty or relative name, or a file absent from disk all give false, while
    // the lookup's HRESULT is still returned.
    isDiskFile = hr >= 0 && !string.IsNullOrEmpty(fileName) && Path.IsPathRooted(fileName) && File.Exists(fileName);
    return hr;
  }

  /// <summary>
  /// The buffer's VSTFF value: the code page in its low word (VSTFF_CPMASK), the flags above it.
  /// </summary>
  public static unsafe int NativeGetEncoding(IUnknown* buffer, out uint encodingFlags, out uint codePage) {
    int hr = GetUserData(buffer, VSConstants.VsTextBufferUserDataGuid.VsBufferEncodingVSTFF_guid, out object value);
    // On failure the value is 0, so both the code page and the flags come out 0. For example
    // 0x000104B0 splits into code page 0x04B0 and flags 0x00010000.
    uint vstff = hr >= 0 ? Convert.ToUInt32(value) : 0;
    codePage = vstff & (uint)__VSTFF.VSTFF_CPMASK;
    encodingFlags = vstff & ~(uint)__VSTFF.VSTFF_CPMASK;
    return hr;
  }
}
