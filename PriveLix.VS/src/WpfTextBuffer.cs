/*
 * Text buffer that keeps two sets of quick-diff markers, common and incremental. Each set is
 * converted from line-range Markers into spans of a given text snapshot, and an event is raised
 * after each set is replaced. Marker access and the track-changes flag are checked against the
 * main thread. Encoding, disk-file status, document path, data buffer and undo history are
 * answered by the WpfTextManager passed in.
 */
using System.Text;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Threading;
using PriveLix.VS.Interface;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Text.Operations;

using ITextBuffer = Microsoft.VisualStudio.Text.ITextBuffer;
namespace PriveLix.VS
{
    public delegate void WpfTextBufferUpdatedHandler(WpfTextBuffer buffer);

    public class WpfTextBuffer : AbstractTextBuffer
    {
        readonly WpfTextManager textManager;
        /// <summary>
        /// Set only through DoSuppressTrackChanges and read through TrackChangesSuppressed.
        /// </summary>
        bool trackChangesSuppressed;
        public event WpfTextBufferUpdatedHandler OnMarkersUpdated;
        public event WpfTextBufferUpdatedHandler OnIncrementalMarkersUpdated;
        public event WpfTextBufferUpdatedHandler OnTrackChangesSuppressingUpdated;

        public bool TrackChangesSuppressed
        {
            get
            {
                this.AssertMainThread();
                return this.trackChangesSuppressed;
            }
        }

        public WpfTextBuffer(IVsTextLines textLines, IVsTextManager vsTextManager, WpfTextManager textManager, Thread mainThread)
            : base(textLines, vsTextManager, textManager, mainThread)
        {
            this.textManager = textManager;
        }

        /// <summary>
        /// Both arrays start empty, so the getters return an empty result rather than null before
        /// any markers are set.
        /// </summary>
        WpfQuickDiffMarker[] commonMarkers = new WpfQuickDiffMarker[0];
        WpfQuickDiffMarker[] incrementalMarkers = new WpfQuickDiffMarker[0];

        public void SetMarkers(Marker[] markers, ITextSnapshot textSnapshot)
        {
            this.AssertMainThread();
            // The whole array is replaced, not merged, before subscribers are notified.
            this.commonMarkers = this.CreateWpfMarkers(markers, textSnapshot);
            if (this.OnMarkersUpdated != null)
            {
                this.OnMarkersUpdated(this);
            }
        }

        public void SetIncrementalMarkers(Marker[] markers, ITextSnapshot textSnapshot)
        {
            this.AssertMainThread();
            this.incrementalMarkers = this.CreateWpfMarkers(markers, textSnapshot);
            if (this.OnIncrementalMarkersUpdated != null)
            {
                this.OnIncrementalMarkersUpdated(this);
            }
        }

        public WpfQuickDiffMarker[] GetMarkers()
        {
            this.AssertMainThread();
            // This is a shallow copy. Callers may reorder or overwrite the returned array without
            // changing the stored one, though the marker objects are shared.
            return (WpfQuickDiffMarker[])this.commonMarkers.Clone();
        }

        public WpfQuickDiffMarker[] GetIncrementalMarkers()
        {
            this.AssertMainThread();
            return (WpfQuickDiffMarker[])this.incrementalMarkers.Clone();
        }

        public Encoding GetEncoding()
        {
            return this.textManager.GetEncoding(this);
        }

        public bool IsDiskFile()
        {
            return this.textManager.IsDiskFile(this);
        }

        public string GetDocumentPath()
        {
            return this.textManager.GetDocumentPath(this);
        }

        public ITextBuffer GetWpfDataBuffer()
        {
            return this.textManager.GetWpfDataBuffer(this);
        }

        ITextSnapshotLine GetLineFromLineNumber(ITextSnapshot textSnapshot, int number)
        {
            if (number < textSnapshot.LineCount)
                return textSnapshot.GetLineFromLineNumber(number);
            return textSnapshot.GetLineFromLineNumber(textSnapshot.LineCount - 1);
        }


        WpfQuickDiffMarker[] CreateWpfMarkers(Marker[] markers, ITextSnapshot textSnapshot)
        {
            // An empty input yields an empty array, and output order matches input order one to
            // one.
            WpfQuickDiffMarker[] ret = new WpfQuickDiffMarker[markers.Length];
            for (int i = 0; i < markers.Length; i++)
            {
                ret[i] = this.CreateWpfMarker(textSnapshot, markers[i]);
            }
            return ret;
        }

        WpfQuickDiffMarker CreateWpfMarker(ITextSnapshot textSnapshot, Marker marker)
        {
            ITextSnapshotLine startLine = this.GetLineFromLineNumber(textSnapshot, marker.ModifiedStart);
            ITextSnapshotLine endLine = this.GetLineFromLineNumber(textSnapshot, marker.ModifiedStop);
            SnapshotSpan snapshotSpan = new SnapshotSpan(startLine.Start, endLine.End);

            return new WpfQuickDiffMarker(snapshotSpan, marker.Type);
        }

        protected override ITextBufferSnapshot CreateTextBufferSnapshot()
        {
            return new WpTextBufferSnapshot(this, this.MainThread);
        }

        protected override void DoSuppressTrackChanges(bool suppress)
        {
            // The flag is stored before the event fires, so handlers reading
            // TrackChangesSuppressed see the new value.
            this.trackChangesSuppressed = suppress;

            if (this.OnTrackChangesSuppressingUpdated != null)
                this.OnTrackChangesSuppressingUpdated(this);
        }

        public ITextUndoHistoryRegistry GetTextUndoHistoryRegistry()
        {
            return this.textManager.GetTextUndoHistoryRegistry();
        }
    }
}
