/*
 * Draws a narrow left-margin strip of coloured bars for the diff markers that a per-view text
 * buffer adapter provides. The constructor subscribes to view layout and adapter events and reads
 * the initial markers. Marker events queue UpdateMarkers on the dispatcher, which swaps in fresh
 * collections and invalidates the control. OnRender maps each marker through the buffer graph to
 * the current snapshot, finds the visible lines it covers and fills a rectangle for each. Dispose
 * detaches every handler, after which the margin interface members throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    internal class QuickDiffMargin : UserControl, IWpfTextViewMargin
    {
        public const string MarginName = "PriveLix QuickDiff Margin";

        /// <summary>
        /// Also bounds the bars. Non-deleted markers span x = 1 to MarginWidth - 6, i.e. 1 to 4.
        /// </summary>
        private const int MarginWidth = 10;

        #region Fields

        private readonly IWpfTextView textView;
        private readonly ColorProvider colorProvider;
        private readonly TextBufferAdapter textBuffer;

        /// <summary>
        /// Both collections start empty so rendering never sees null. They are replaced wholesale,
        /// never modified here.
        /// </summary>
        private IReadOnlyCollection<WpfQuickDiffMarker> commonMarkers = Array.Empty<WpfQuickDiffMarker>();
        private IReadOnlyCollection<WpfQuickDiffMarker> incrementalMarkers = Array.Empty<WpfQuickDiffMarker>();
        private bool isDisposed;

        #endregion

        public QuickDiffMargin(IWpfTextView textView, ColorProvider colorProvider, WpfTextManager textManager)
        {
            this.Width = MarginWidth;
            this.textView = textView;
            this.colorProvider = colorProvider;
            textView.LayoutChanged += OnLayoutChanged;
            this.textBuffer = textManager.GetTextBufferAdapterForView(textView);

            // A view without an adapter makes construction fail. The factory catches this and
            // returns no margin.
            if (this.textBuffer == null)
                throw new NullReferenceException("TextBuffer is null.");

            this.textBuffer.OnMarkersUpdated += OnMarkersUpdated;
            this.textBuffer.OnIncrementalMarkersUpdated += OnIncrementalMarkersUpdated;
            this.textBuffer.OnTrackChangesSuppressingUpdated += OnTrackChangesSuppressingUpdated;

            // Reading after subscribing means an update raised in between still queues a refresh.
            this.commonMarkers = this.textBuffer.GetWpfMarkers();
            this.incrementalMarkers = this.textBuffer.GetWpfIncrementalMarkers();

            UpdateMarginState();
        }


        #region Implementation

        private void OnMarkersUpdated(object sender, EventArgs e)
        {
            // Both marker events go to the same UpdateMarkers, which rereads both collections. The
            // work is queued at DataBind priority rather than run inside the handler.
            this.Dispatcher.InvokeAsync(this.UpdateMarkers, DispatcherPriority.DataBind);
        }

        private void OnIncrementalMarkersUpdated(object sender, EventArgs e)
        {
            this.Dispatcher.InvokeAsync(this.UpdateMarkers, DispatcherPriority.DataBind);
        }

        private void OnTrackChangesSuppressingUpdated(object sender, EventArgs e)
        {
            UpdateMarginState();
        }

        private void UpdateMarkers()
        {
            var newMarkers = this.textBuffer.GetWpfMarkers();
            var incrementalMarkers = this.textBuffer.GetWpfIncrementalMarkers();

            // A redraw happens only when either getter returns a different instance than the one
            // held. Returning the same instance costs no invalidation.
            if (!ReferenceEquals(this.commonMarkers, newMarkers) ||
                !ReferenceEquals(this.incrementalMarkers, incrementalMarkers))
            {
                this.commonMarkers = newMarkers;
                this.incrementalMarkers = incrementalMarkers;
                this.InvalidateVisual();
            }
        }

        private void UpdateMarginState()
        {
            try
            {
                // The strip is shown only while the adapter reports TrackChangesSuppressed as true
                // and collapsed otherwise.
                bool visible = this.textBuffer.TrackChangesSuppressed;
                this.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        private void OnLayoutChanged(object sender, TextViewLayoutChangedEventArgs e)
        {
            this.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            try
            {
                var bounds = new Rect(0, 0, this.ActualWidth, this.ActualHeight);

                // Filling the whole area first erases bars from the previous render.
                dc.DrawRectangle(this.textView.Background, null, bounds);

                var snapshot = this.textView.TextBuffer.CurrentSnapshot;
                dc.PushClip(new RectangleGeometry(bounds));

                // Incremental markers are drawn second, so they paint over common markers where
                // both cover a line.
                DrawMarkers(dc, snapshot, this.commonMarkers);
                DrawMarkers(dc, snapshot, this.incrementalMarkers);

                dc.Pop();
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        private Color GetMarkerColor(MarkerType type)
        {
            switch (type)
            {
                case MarkerType.Added: return this.colorProvider.AddedMarker;
                case MarkerType.Changed: return this.colorProvider.ChangedMarker;
                case MarkerType.Deleted: return this.colorProvider.DeletedMarker;
                case MarkerType.Incremental: return this.colorProvider.IncrementalMarker;
            }

            // Used for any MarkerType value not matched above.
            return Colors.Yellow;
        }

        private void DrawMarkers(DrawingContext dc, ITextSnapshot textSnapshot, IEnumerable<WpfQuickDiffMarker> markers)
        {
            foreach (var marker in markers)
            {
                // The marker span is mapped through the buffer graph, because a view over
                // projected buffers can split one marker into several snapshot spans. Each piece
                // is drawn separately.
                var span = this.textView.BufferGraph.CreateMappingSpan(marker.Span, SpanTrackingMode.EdgeInclusive);
                foreach (var currentSnapshotSpan in span.GetSpans(textSnapshot))
                    DrawMarker(dc, currentSnapshotSpan, marker.Type);
            }
        }

        private void DrawMarker(DrawingContext dc, SnapshotSpan span, MarkerType markerType)
        {
            // A span lying wholly outside the formatted lines yields no lines, so nothing is drawn
            // for it.
            var lines = this.textView.TextViewLines.GetTextViewLinesIntersectingSpan(span);
            if (lines.Count > 0)
            {
                var firstLine = lines[0];
                var lastLine = lines[lines.Count - 1];
                // top and bottom cover the whole block of lines the span touches, for example the
                // first line's top and the last line's bottom.
                var top = Math.Min(firstLine.Top, lastLine.Top);
                var bottom = Math.Max(firstLine.Bottom, lastLine.Bottom);

                Rect rect;
                if (markerType == MarkerType.Deleted)
                {
                    // Deleted markers become a 3-pixel line across the full width at the block's
                    // top. With top 120 and ViewportTop 100, it covers y 20 to 23, clamped to the
                    // control's height.
                    var start = new Point(0.0, Math.Max(0.0, top - this.textView.ViewportTop));
                    var end = new Point(this.ActualWidth, Math.Min(this.ActualHeight, (top - this.textView.ViewportTop) + 3));
                    rect = new Rect(start, end);
                }
                else
                {
                    // Other markers fill the block's height. With top 120, bottom 150 and
                    // ViewportTop 100, the bar spans y 20 to 50, clamped to 0 and ActualHeight.
                    var start = new Point(1.0, Math.Max(0.0, top - this.textView.ViewportTop));
                    var end = new Point(MarginWidth - 6, Math.Min(this.ActualHeight, bottom - this.textView.ViewportTop));
                    rect = new Rect(start, end);
                }

                dc.DrawRectangle(new SolidColorBrush(GetMarkerColor(markerType)), null, rect);
            }
        }

        private void ThrowIfDisposed()
        {
            if (this.isDisposed)
                throw new ObjectDisposedException(MarginName);
        }

        #endregion


        #region IWpfTextViewMargin Members

        public System.Windows.FrameworkElement VisualElement
        {
            get
            {
                this.ThrowIfDisposed();
                return this;
            }
        }

        public double MarginSize
        {
            get
            {
                this.ThrowIfDisposed();
                // WPF reports an ActualWidth of 0 while the strip is collapsed.
                return this.ActualWidth;
            }
        }

        public bool Enabled
        {
            get
            {
                this.ThrowIfDisposed();
                // Only Collapsed counts as disabled; Hidden still reports true.
                return this.Visibility != System.Windows.Visibility.Collapsed;
            }
        }

        public ITextViewMargin GetTextViewMargin(string marginName)
        {
            if (marginName == QuickDiffMargin.MarginName)
                return this;

            return null;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Repeated calls do nothing after the first. The flag is set last, so the interface
        /// members throw only after every handler is detached.
        /// </summary>
        public void Dispose()
        {
            if (!this.isDisposed)
            {
                GC.SuppressFinalize(this);
                if (textBuffer != null)
                {
                    this.textBuffer.OnMarkersUpdated -= OnMarkersUpdated;
                    this.textBuffer.OnIncrementalMarkersUpdated -= OnIncrementalMarkersUpdated;
                    this.textBuffer.OnTrackChangesSuppressingUpdated -= OnTrackChangesSuppressingUpdated;
                }
                this.textView.LayoutChanged -= OnLayoutChanged;
                this.isDisposed = true;
            }
        }

        #endregion
    }
}
