/*
 * Opens a three-way merge view from MergeWindowParams; Closed reports the window and whether the
 * merge was accepted.
 */
namespace PriveLix.VS.Interface
{
    public delegate void MergeWindowClosedDelegate(IMergeWindow window, bool mergeAccepted);

    public interface IMergeWindow
    {
        void SetCaption(string caption);
        void Activate();
        void Close();
        event MergeWindowClosedDelegate Closed;
    }

    public interface IInternalMergeService
    {
        IMergeWindow OpenMergeWindow( MergeWindowParams windowParams );
    }
}
