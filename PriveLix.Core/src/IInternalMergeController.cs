/*
 * Declares the merge command executor, which opens a merge window for a file, and the controller,
 * which is connected to services and can be invalidated.
 */
using System.Windows.Forms;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    /// <summary>
    /// Receives the MergeWindowController that finished.
    /// </summary>
    public delegate void MergeControllerFinishedDelegate(MergeWindowController controller);

    public interface IInternalMergeCommandExecutor
    {
        void OpenMergeWindow(string filePath);
        bool IsMergeAvailable(string filePath);
    }

    public interface IInternalMergeController
    {
        void Connect(IInternalMergeService internalMergeService, IStatusProvider statusProvider,IVisualStudio visualStudio);
        void Disconnect();

        void Invalidate();
    }

 
}
