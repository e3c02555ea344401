// Stands in for interop types of the Visual Studio shell that no served package holds (the shell's internal
// interop: the command GUID table and the command type numbers of its UI data sources): only the members that
// PriveLix.VS calls. Compiled into PriveLix.VS.
using System;

namespace Microsoft.VisualStudio.Shell.Interop
{
    /// <summary>The shell's table of numeric ids for command set GUIDs.</summary>
    public interface IVsGuidTable
    {
        uint GetIDFromGuid(ref Guid guid);
    }

    /// <summary>The service that hands out IVsGuidTable.</summary>
    public interface SVsGuidTable
    {
    }

    /// <summary>The "UIType" of a command UI data source.</summary>
    public enum __VSCOMMANDTYPES : uint
    {
        cCommandTypeButton = 1,
        cCommandTypeMenu = 2
    }
}

namespace Microsoft.VisualStudio.Shell.Interop.Internal
{
}
