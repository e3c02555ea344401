// Stands in for the native C++ headers that the C++/CLI interop layer (PriveLix.VS.Interop) points at:
// the Windows SDK's COM types (IUnknown, GUID, VARIANT, IDataObject, HWND), the Visual Studio SDK's native
// interfaces (which the interop layer includes in namespace VSIP) and the C++ library's std::map.
// Managed code only passes pointers to them on; they have no members here. Compiled into PriveLix.VS.Interop.
using System.Runtime.InteropServices;

public struct IUnknown { }
public struct IDataObject { }
public struct HWND__ { }
[StructLayout(LayoutKind.Sequential)]
public struct _GUID { public uint Data1; public ushort Data2; public ushort Data3; public ulong Data4; }
[StructLayout(LayoutKind.Sequential)]
public struct tagVARIANT { public ushort vt; public ushort wReserved1, wReserved2, wReserved3; public nint data1; public nint data2; }

namespace std
{
    public struct map { }
}

namespace VSIP
{
    public struct IVsHierarchy { }
    public struct IVsUIHierarchy { }
    public struct IVsProject { }
    public struct IVsHierarchyDeleteHandler { }
    public struct IVsHierarchyDropDataTarget { }
    public struct IVsHierarchyDropDataSource { }
    public struct IVsHierarchyDropDataSource2 { }
    public struct IVsPersistHierarchyItem { }
    public struct IOleCommandTarget { }
}
