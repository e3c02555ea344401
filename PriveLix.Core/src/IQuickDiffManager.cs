/*
 * Declares per-buffer marker handling: invalidation of a whole buffer or a line range, actual,
 * full and incremental marker sets, and a MarkersChanged event carrying the buffers affected and
 * whether the change was incremental.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public delegate void MarkersChangedEventHandler(ITextBuffer[] buffers, bool incremental);

    public interface IQuickDiffManager
    {
        void InvalidateBuffer(ITextBuffer textBuffer);
        void InvalidateBuffer(ITextBuffer textBuffer, int startLine, int stopLine);

        void OnBufferCreated(ITextBuffer textBuffer);

        event MarkersChangedEventHandler MarkersChanged;
        Marker[] GetActualMarkers(ITextBuffer textBuffer);
        Marker[] GetMarkers(ITextBuffer textBuffer);
        Marker[] GetIncrementalMarkers(ITextBuffer textBuffer);

        void Connect();
        void Disconnect();

    }
}
