/*
 * Immutable pairing of a snapshot span with the marker type used to draw it.
 */
using Microsoft.VisualStudio.Text;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    public class WpfQuickDiffMarker
    {
        public readonly SnapshotSpan Span;
        public readonly MarkerType Type;
        
        public WpfQuickDiffMarker(SnapshotSpan span, MarkerType type)
        {
            this.Span = span;
            this.Type = type;
        }
    }
}
