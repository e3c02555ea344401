/*
 * Draws a narrow WPF editor margin that paints coloured change bars for the lines covered by
 * quick-diff markers. The markers come from a per-view WpfTextBuffer. The margin keeps two marker
 * arrays, common and incremental, and refreshes each one when the buffer raises its own update
 * event. Every marker update and every view layout change calls InvalidateVisual, so OnRender
 * redraws the margin from the cached arrays. The margin's visibility follows the buffer's
 * TrackChangesSuppressed flag and is re-read whenever that flag's event fires. Dispose detaches
 * all four event handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.VS10
{
    /// <summary>
    /// Provides IWpfTextViewMargin implementation for QuickDiff border margin
    /// </summary>
    internal class QuickDiffMargin : UserControl, IWpfTextViewMargin
    {
        /// <summary>
        /// The margin's name.
        /// </summary>
        public const string MarginName = "PriveLix QuickDiff Margin";

        /// <summary>
        /// Fixed width in device-independent units, assigned to Width in the constructor.
        /// MarginSize reports ActualWidth from layout instead.
        /// </summary>
        private const int MarginWidth = 10;

        private readonly IWpfTextView textView;

        /// <summary>Allows margin to know current color scheme.</summary>
        private readonly ColorProvider colorProvider;

        /// <summary>
        /// Source of both marker arrays and of the three update events; it is looked up per view
        /// through the text manager.
        /// </summary>
        private readonly WpfTextBuffer textBuffer;

        /// <summary>
        /// Set only at the end of Dispose; it makes repeated Dispose calls return early and makes
        /// the margin properties throw.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// Both arrays start empty so OnRender can iterate before anything is fetched; update
        /// events replace each array wholesale rather than merging it.
        /// </summary>
        private WpfQuickDiffMarker[] commonMarkers = new WpfQuickDiffMarker[0];

        private WpfQuickDiffMarker[] incrementalMarkers = new WpfQuickDiffMarker[0];

        /// <summary>
        /// Creates a QuickDiff margin showing change markers for the view
        /// </summary>
        /// <param name="textView">
        /// The <see cref="IWpfTextView"/> to attach the margin to.
        /// </param>
        public QuickDiffMargin(IWpfTextView textView, ColorProvider colorProvider,
            WpfTextManager textManager)
        {
            Width = MarginWidth;

            this.textView = textView;

            this.colorProvider = colorProvider;

            this.textView.LayoutChanged += OnLayoutChanged;

            // The constructor fails with an exception when the manager has no buffer for this
            // view.
            this.textBuffer = textManager.GetBufferForView(textView);
            if (this.textBuffer is null)
            {
                    throw new NullReferenceException("TextBuffer is null.");
            }

            this.textBuffer.OnMarkersUpdated += OnMarkersUpdated;
            this.textBuffer.OnIncrementalMarkersUpdated += OnIncrementalMarkersUpdated;
            this.textBuffer.OnTrackChangesSuppressingUpdated += this
                .OnTrackChangesSuppressingUpdated;

            // Markers that already exist are pulled now, so the first render shows them without
            // waiting for an update event.
            this.commonMarkers = this.textBuffer.GetMarkers();
            this.incrementalMarkers = this.textBuffer.GetIncrementalMarkers();

            UpdateMarginState();
        }

        /// <summary>
        /// The buffer argument is ignored; markers are always re-read from the stored buffer, then
        /// a redraw is queued.
        /// </summary>
        private void OnMarkersUpdated(WpfTextBuffer source)
        {
            this.commonMarkers = this.textBuffer.GetMarkers();
            this.InvalidateVisual();
        }

        private void OnIncrementalMarkersUpdated(WpfTextBuffer source)
        {
            this.incrementalMarkers = this.textBuffer.GetIncrementalMarkers();
            this.InvalidateVisual();
        }

        private void OnTrackChangesSuppressingUpdated(WpfTextBuffer source)
        {
            UpdateMarginState();
        }

        private void UpdateMarginState()
        {
            try
            {
                // The margin is shown only while TrackChangesSuppressed is true and is collapsed
                // otherwise, which also makes Enabled return false.
                var status = this.textBuffer.TrackChangesSuppressed;
                if (status)
                    this.Visibility = Visibility.Visible;
                else
                    this.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                // Failures while reading the flag are only logged, and the current visibility is
                // kept.
                Log.ReportException(ex);
            }
        }

        private void OnLayoutChanged(object sender, TextViewLayoutChangedEventArgs e)
        {
            // Scrolling or reformatting moves lines, so the bar positions must be recomputed on
            // the next render.
            this.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            try
            {
                var viewRect = new Rect(0, 0, this.ActualWidth, this.ActualHeight);

                // Filling with the view background first clears the bars drawn by the previous
                // render.
                dc.DrawRectangle(this.textView.Background, null, viewRect);

                var textSnapshot = this.textView.TextBuffer.CurrentSnapshot;

                // The clip keeps any rectangle that reaches past the margin's bounds from painting
                // outside it.
                dc.PushClip(new RectangleGeometry(viewRect));

                DrawMarkers(dc, textSnapshot, this.commonMarkers);
                // Incremental markers are drawn second, so where they overlap common markers their
                // colour is the one that shows.
                DrawMarkers(dc, textSnapshot, this.incrementalMarkers);

                dc.Pop();
            }
            catch (Exception ex)
            {
                Log.ReportException(ex);
            }
        }

        private Color GetMarkerColor(MarkerType type)
        {
            switch (type)
            {
                case MarkerType.Added:
                    return this.colorProvider.AddedMarker;
                case MarkerType.Changed:
                    return this.colorProvider.ChangedMarker;
                case MarkerType.Deleted:
                    return this.colorProvider.DeletedMarker;
                case MarkerType.Incremental:
                    return this.colorProvider.IncrementalMarker;
                default:
                    // Any marker type not listed above falls back to yellow.
                    return Colors.Yellow;
            }
        }

        private void DrawMarkers(DrawingContext dc, ITextSnapshot textSnapshot,
            WpfQuickDiffMarker[] markers)
        {
            foreach (var marker in markers)
            {
                // A marker span may belong to an older snapshot, so it is mapped onto the current
                // one; edge-inclusive tracking stretches the span over text inserted at its ends.
                var span = marker.Span.TranslateTo(textSnapshot,
                    SpanTrackingMode.EdgeInclusive);

                this.DrawMarker(dc, span, marker.Type);
            }
        }

        private void DrawMarker(DrawingContext dc, SnapshotSpan span, MarkerType markerType)
        {
            var textViewLines = this.textView.TextViewLines.GetTextViewLinesIntersectingSpan(span);
            // Only lines currently formatted by the view are returned, so a marker that lies fully
            // off screen draws nothing.
            if (textViewLines.Count == 0)
                return;

            var first = textViewLines[0];
            var last = textViewLines[textViewLines.Count - 1];

            // Taking the min and max covers every intersecting line whatever order the two ends
            // come in.
            var top = Math.Min(first.Top, last.Top);
            var bottom = Math.Max(first.Bottom, last.Bottom);

            Rect markerRect;

            if (markerType == MarkerType.Deleted)
            {
                // A deletion is drawn as a 3-unit strip across the full width at the top of its
                // first line. For example, with a line top of 120 and a ViewportTop of 100, the
                // strip spans y 20 to 23, clamped to the range from 0 to ActualHeight.
                var markerTop = new Point(0, Math.Max(0, top - this.textView.ViewportTop));
                var markerBottom = new Point(this.ActualWidth,
                    Math.Min(this.ActualHeight, top - this.textView.ViewportTop + 3));

                markerRect = new Rect(markerTop, markerBottom);
            }
            else
            {
                // Other markers are drawn as a bar from x 1 to 4 that runs from the first line's
                // top to the last line's bottom. Both y values are converted to viewport
                // coordinates and clamped to the margin.
                var markerTop = new Point(1, Math.Max(0, top - this.textView.ViewportTop));
                var markerBottom = new Point(4,
                    Math.Min(this.ActualHeight, bottom - this.textView.ViewportTop));

                markerRect = new Rect(markerTop, markerBottom);
            }

            dc.DrawRectangle(new SolidColorBrush(GetMarkerColor(markerType)), null,
                markerRect);
        }

        private void ThrowIfDisposed()
        {
            if (this.isDisposed)
                throw new ObjectDisposedException(MarginName);
        }

#region ITextViewMargin Members

        public FrameworkElement VisualElement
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
                return this.ActualWidth;
            }
        }

        public bool Enabled
        {
            get
            {
                this.ThrowIfDisposed();
                return this.Visibility != Visibility.Collapsed;
            }
        }

        public ITextViewMargin GetTextViewMargin(string marginName)
        {
            // The margin answers only to its exact own name and returns null for any other name.
            return marginName == QuickDiffMargin.MarginName ? this : null;
        }

#endregion ITextViewMargin Members

#region IDisposable Members

        public void Dispose()
        {
            if (this.isDisposed)
                return;

            // Unsubscribing stops the buffer and the view from calling into, or holding on to, a
            // margin that has been disposed.
            GC.SuppressFinalize(this);
            if (this.textBuffer != null)
            {
                this.textBuffer.OnMarkersUpdated -= OnMarkersUpdated;
                this.textBuffer.OnIncrementalMarkersUpdated -= OnIncrementalMarkersUpdated;
                this.textBuffer.OnTrackChangesSuppressingUpdated -=
                    this.OnTrackChangesSuppressingUpdated;
            }
            this.textView.LayoutChanged -= OnLayoutChanged;
            this.isDisposed = true;
        }

#endregion
    }
}
