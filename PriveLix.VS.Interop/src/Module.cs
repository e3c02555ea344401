internal partial class Module {
  /// <summary>
  /// Stores the callback in the static field nc and replaces any earlier one;
  /// ClearClipboardHelperCallback resets the same field to null.
  /// </summary>
  public static unsafe void SetClipboardHelperCallback(PriveLix.VS.Interop.IClipboardHelperCallback* callback) {
    nc = callback;
  }
  public static unsafe void ClearClipboardHelperCallback() {
    nc = null;
  }
  public static unsafe void AttachClipboardHelperThunks(VSIP.IVsUIHierWinClipboardHelper* pHelper) {
    // *(int*)pHelper reads the object's vtable pointer as a 32-bit value, and the offsets 12, 16
    // and 20 address slots 3, 4 and 5 with 4-byte entries, the first three after IUnknown's
    // QueryInterface, AddRef and Release.
    AttachThunkImpl((IUnknown*)pHelper, *(int*)pHelper + 12, (void*)nd);
    AttachThunkImpl((IUnknown*)pHelper, *(int*)pHelper + 16, (void*)ne);
    AttachThunkImpl((IUnknown*)pHelper, *(int*)pHelper + 20, (void*)nf);
  }
  public static void DetachClipboardHelperThunks() {
    DetachAll();
  }
  [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
  public static unsafe bool CompareClsidLess(InterceptionModeProvider.CompareCLSID* comparer, _GUID* left, _GUID* right) {
    // Orders GUIDs by their 16 raw bytes in memory, not by their text form; equal GUIDs give false
    // in both directions.
    return memcmp((void*)left, (void*)right, 16) < 0;
  }
  [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
  public static bool IsValidInterceptionMode(int mode) {
    int valid;
    // Only modes 0 and 1 are valid, so -1 and 2 both return false.
    if(mode >= 0 && mode < 2) {
      valid = 1;
    } else {
      valid = 0;
    }
    return (byte)valid != 0;
  }
  public static unsafe int GetAdapterItemStatus(PriveLix.VS.Interop.NativeExtenderMockAdapter* adapter, VSIP.IVsHierarchy* This, ushort* path) {
    System.IntPtr handlePtr;
    System.String pathText;
    System.IntPtr pathPtr;
    System.Runtime.InteropServices.GCHandle handle;
    System.IntPtr hierarchyPtr;
    hierarchyPtr = new System.IntPtr(This);
    pathPtr = new System.IntPtr(path);
    // Reads a null-terminated string from the native path.
    pathText = System.Runtime.InteropServices.Marshal.PtrToStringAuto(pathPtr);
    // The adapter's 32-bit field at byte offset 4 holds a GCHandle, which is turned back into the
    // managed mock.
    handlePtr = new System.IntPtr(*(int*)((byte*)adapter + 4));
    handle = (System.Runtime.InteropServices.GCHandle)handlePtr;
    return ((PriveLix.VS.Interop.INativeExtenderMock)handle.Target).FireGetItemStatus(hierarchyPtr, pathText);
  }
  public static unsafe void InvalidateAdapterItem(PriveLix.VS.Interop.NativeExtenderMockAdapter* adapter, VSIP.IVsHierarchy* pHierarchy, uint itemid) {
    System.IntPtr handlePtr;
    System.Runtime.InteropServices.GCHandle handle;
    System.IntPtr hierarchyPtr;
    hierarchyPtr = new System.IntPtr(pHierarchy);
    // Reads the same handle field that GetAdapterItemStatus uses.
    handlePtr = new System.IntPtr(*(int*)((byte*)adapter + 4));
    handle = (System.Runtime.InteropServices.GCHandle)handlePtr;
    ((PriveLix.VS.Interop.INativeExtenderMock)handle.Target).InvalidateItem(hierarchyPtr, itemid);
  }
  public static unsafe void ReleaseAdapterMock(PriveLix.VS.Interop.NativeExtenderMockAdapter* adapter) {
    int* handleField = (int*)((byte*)adapter + 4);
    System.Runtime.InteropServices.GCHandle handle;
    System.IntPtr handlePtr;
    handlePtr = new System.IntPtr(*handleField);
    handle = (System.Runtime.InteropServices.GCHandle)handlePtr;
    System.Runtime.InteropServices.GCHandle mockHandle = handle;
    // Frees the handle and zeroes the field, so this must be the last call on the adapter; the
    // status and invalidate methods need a live handle there.
    mockHandle.Free();
    *handleField = 0;
  }
}
