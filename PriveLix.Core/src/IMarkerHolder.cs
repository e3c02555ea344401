/*
 * Declares per-buffer storage of markers, with a full set and an incremental set.
 * UpdateIncrementalMarkers takes a line range and returns a bool.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public interface IMarkerHolder
    {
        void CleanupMarkers(ITextBuffer textBuffer, bool incrementalOnly);
        Marker[] GetMarkers(ITextBuffer textBuffer);
        Marker[] GetIncrementalMarkers(ITextBuffer textBuffer);
        void UpdateMarkers(ITextBuffer textBuffer, Marker[] markers);
        bool UpdateIncrementalMarkers(ITextBuffer textBuffer, int startLine, int stopLine);
    }
}
