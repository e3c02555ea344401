/*
 * Contract for opening a two-file diff view and driving it. IInternalDiffService.OpenDiffWindow
 * returns an IDiffWindow whose Closed and DiffChanged events share one delegate type and pass the
 * window itself. Callers can restore a view state, step between differences, and pause or resume
 * view synchronization with the suppress and unsuppress pair.
 */
namespace PriveLix.VS.Interface
{
    public delegate void DiffWindowClosedDelegate(IDiffWindow window);

    public interface IDiffWindow
    {
        event DiffWindowClosedDelegate        Closed;
        event DiffWindowClosedDelegate        DiffChanged;

        bool                                  IsDiffInitialized { get; }

        void                                  Activate();
        IWindowFrame                          GetWindowFrame();
        void                                  SetViewState(int firstVisibleLine, int lastVisibleLine, TextPosition caretPosition);
        void                                  SuppressViewSynchronization();
        void                                  UnsuppressViewSynchronization();

        bool                                  GoToNextDifference();
        bool                                  GoToPreviousDifference();
    }

    public interface IInternalDiffService
    {
        IDiffWindow OpenDiffWindow(string basePath, string filePath, string caption, string tooltip, bool isFileReadOnly);
    }
}
