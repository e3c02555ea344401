using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    /// <summary>
    /// Takes the files and folders that SDK-style (CPS) projects report as added
    /// (CPSProjectChangeHintReceiver) and hands them on as CPSProjectNodesAdded.
    /// </summary>
    [ComVisible(true), Guid("5D7E5B3E-2C9B-4C70-9D2A-3B8C1F0E6A41")]
    public interface ICPSProjectTrackChangesService
    {
        event CPSProjectNodesAddedEventHandler CPSProjectNodesAdded;
        void OnFilesAdded(IVsProject project, string[] files, bool changeAlreadyOccurred);
        void OnFoldersAdded(IVsProject project, string[] folders, bool changeAlreadyOccurred);
    }
}
