using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public delegate EditedStatus IsPathEditedHandler(string path);
    public delegate bool IsReadOnlyHandler(string path);

    public interface IQuickDiffUpdater
    {
        void Cleanup(ITextBuffer textBuffer);

        void InvalidateBuffer(ITextBuffer textBuffer);

        /// <summary>
        /// Incremental update for buffer. Will update a buffer if the buffer has been initialized, otherwise will do nothing.
        /// </summary>
        /// <param name="textBuffer"></param>
        /// <param name="startLine"></param>
        /// <param name="stopLine"></param>
        /// <returns>True if lineMarkers has been changed otherwise returns False.</returns>
        bool IncrementalUpdateBuffer(ITextBuffer textBuffer, int startLine, int stopLine);

        ITextBuffer[] Process();

        Marker[] GetActualMarkers(ITextBuffer textBuffer);
        Marker[] GetMarkers(ITextBuffer textBuffer);
        Marker[] GetIncrementalMarkers(ITextBuffer textBuffer);

        EditedStatus IsFileEdited (string path);
    }
}
