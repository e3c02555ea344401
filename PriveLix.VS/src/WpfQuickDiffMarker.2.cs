/*
 * Immutable pairing of a text-snapshot span with a marker type; both values are fixed in the
 * constructor because their setters are private.
 */
using System;
using Microsoft.VisualStudio.Text;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    public class WpfQuickDiffMarker
    {
        public SnapshotSpan SnapshotSpan
        {
            get;
            private set;
        }

        public MarkerTypes Type
        {
            get;
            private set;
        }

        public WpfQuickDiffMarker(SnapshotSpan snapshotSpan, MarkerTypes type)
        {
            this.SnapshotSpan = snapshotSpan;
            this.Type = type;
        }
    }
}
