// Stand-in declarations for Windows' Background Intelligent Transfer Service (BITS) COM API (bits.h / bits.idl), as a
// type library import would name them in namespace BITS. No served package holds them. Only the members
// PriveLix.Core.Updater calls are declared; the slots before them in each vtable are kept by _VtblGap placeholders (the
// runtime skips them when laying out the COM interface), so the declared methods land on their real slots. The
// service exists on Windows only; here it is compiled, not run.
using System;
using System.Runtime.InteropServices;

namespace BITS
{
    public enum BG_JOB_TYPE
    {
        BG_JOB_TYPE_DOWNLOAD = 0,
        BG_JOB_TYPE_UPLOAD = 1,
        BG_JOB_TYPE_UPLOAD_REPLY = 2
    }

    public enum BG_JOB_STATE
    {
        BG_JOB_STATE_QUEUED = 0,
        BG_JOB_STATE_CONNECTING = 1,
        BG_JOB_STATE_TRANSFERRING = 2,
        BG_JOB_STATE_SUSPENDED = 3,
        BG_JOB_STATE_ERROR = 4,
        BG_JOB_STATE_TRANSIENT_ERROR = 5,
        BG_JOB_STATE_TRANSFERRED = 6,
        BG_JOB_STATE_ACKNOWLEDGED = 7,
        BG_JOB_STATE_CANCELLED = 8
    }

    /// <summary>CLSID_BackgroundCopyManager: new creates the BITS manager (CoCreateInstance).</summary>
    [ComImport, Guid("4991D34B-80A1-4291-83B6-3328366B9097")]
    public class BackgroundCopyManager
    {
    }

    [ComImport, Guid("5CE34C0D-0DC9-4C1F-897C-DAA1B78CEE7C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IBackgroundCopyManager
    {
        void CreateJob([MarshalAs(UnmanagedType.LPWStr)] string DisplayName, BG_JOB_TYPE Type, out Guid pJobId, out IBackgroundCopyJob ppJob);
        void _VtblGap1_1(); // GetJob
        void EnumJobs(uint dwFlags, out IEnumBackgroundCopyJobs ppEnum);
    }

    [ComImport, Guid("37668D37-507E-4160-9316-26306D150B12"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IBackgroundCopyJob
    {
        void _VtblGap1_1(); // AddFileSet
        void AddFile([MarshalAs(UnmanagedType.LPWStr)] string RemoteUrl, [MarshalAs(UnmanagedType.LPWStr)] string LocalName);
        void EnumFiles(out IEnumBackgroundCopyFiles pEnum);
        void _VtblGap2_1(); // Suspend
        void Resume();
        void Cancel();
        void Complete();
        void _VtblGap3_4(); // GetId, GetType, GetProgress, GetTimes
        void GetState(out BG_JOB_STATE pVal);
        void _VtblGap4_3(); // GetError, GetOwner, SetDisplayName
        void GetDisplayName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);
    }

    [ComImport, Guid("1AF4F612-3B71-466F-8F58-7B6F73AC57AD"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumBackgroundCopyJobs
    {
        void Next(uint celt, out IBackgroundCopyJob rgelt, out uint pceltFetched);
    }

    [ComImport, Guid("CA51E165-C365-424C-8D41-24AAA4FF3C40"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumBackgroundCopyFiles
    {
        void Next(uint celt, out IBackgroundCopyFile rgelt, out uint pceltFetched);
    }

    [ComImport, Guid("01B7BD23-FB88-4A77-8490-5891D3E4653A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IBackgroundCopyFile
    {
        void _VtblGap1_1(); // GetRemoteName
        void GetLocalName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);
    }
}
