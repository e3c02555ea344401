/*
 * Immutable pairing of a text span with its change type, read by the overview margin to place and
 * color each marker.
 */
using Microsoft.VisualStudio.Text;
using PriveLix.VS.Interface;

namespace PriveLix.VS10
{
    public class WpfQuickDiffMarker
    {
        public readonly SnapshotSpan Span;
        public readonly MarkerType Type;

        public WpfQuickDiffMarker(SnapshotSpan span, MarkerType type)
        {
            Span = span;
            Type = type;
        }
    }
}
