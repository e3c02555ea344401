/*
 * Draws a narrow strip beside the editor's vertical scroll bar that shows colored change markers
 * along the scroll bar's length and scrolls the view when clicked or dragged. The constructor
 * takes the current markers from the view's WpfTextBuffer and subscribes to its marker and
 * suppression events; OnMarkersUpdated refreshes the cached array and requests a redraw, as do
 * layout changes and scroll-bar track changes. The scroll bar is only fetched on Loaded, so
 * rendering and mouse tracking depend on it being set. OnRender paints the background, then maps
 * each marker's span to a y range through the scroll bar and fills a rectangle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.VS10
{
    internal class QuickDiffOverviewMargin : UserControl, IWpfTextViewMargin
    {
        public const string MarginName = "QuickDiff Overview Margin";
        /// <summary>
        /// Initial width in device-independent pixels; MarginSize reports the actual rendered width
        /// instead.
        /// </summary>
        private const int MarginWidth = 7;

        private readonly IWpfTextView textView;
        private readonly ColorProvider colorProvider;
        private readonly IWpfTextViewHost textViewHost;
        private readonly WpfTextBuffer textBuffer;
        private readonly WpfTextManager textManager;
        private IVerticalScrollBar scrollBar;
        private bool isDisposed;
        /// <summary>
        /// Starts empty so DrawMarkers always has an array to iterate; replaced by each GetMarkers
        /// call.
        /// </summary>
        private WpfQuickDiffMarker[] commonMarkers = new WpfQuickDiffMarker[0];

        public QuickDiffOverviewMargin(IWpfTextView textView, IWpfTextViewHost textViewHost, ColorProvider colorProvider, WpfTextManager textManager)
        {
            Width = MarginWidth;
            
            this.textView = textView;
            this.colorProvider = colorProvider;
            this.textViewHost = textViewHost;
            this.textManager = textManager;

            textView.LayoutChanged += OnLayoutChanged;
            Loaded += OnLoaded;

            // A view without a buffer from the manager cannot show markers, so construction fails
            // with NullReferenceException instead of producing a margin.
            textBuffer = textManager.GetBufferForView(textView);
            if (textBuffer == null)
            {
                throw new NullReferenceException("TextBuffer is null.");
            }

            textBuffer.OnMarkersUpdated += OnMarkersUpdated;
            textBuffer.OnTrackChangesSuppressingUpdated += OnTrackChangesSuppressingUpdated;
            // Loaded here so the first render has data before any OnMarkersUpdated event arrives.
            commonMarkers = textBuffer.GetMarkers();

            UpdateMarginState();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Looked up by name in the host; coordinate mapping and TrackSpanChanged redraws both
            // rely on this reference.
            ITextViewMargin margin = textViewHost.GetTextViewMargin("VerticalScrollBar");
            scrollBar = margin as IVerticalScrollBar;

            scrollBar.TrackSpanChanged += ScrollBarTrackSpanChanged;

            InvalidateVisual();
        }

        private void ScrollBarTrackSpanChanged(object sender, EventArgs e)
        {
            InvalidateVisual();
        }

        private void OnMarkersUpdated(WpfTextBuffer source)
        {
            commonMarkers = textBuffer.GetMarkers();
            InvalidateVisual();
        }

        private void OnTrackChangesSuppressingUpdated(WpfTextBuffer source)
        {
            UpdateMarginState();
        }

        /// <summary>
        /// Shows the margin only while the buffer reports track changes as suppressed and the
        /// manager enables the overview margin; otherwise it is collapsed, which Enabled then
        /// reports as false. Exceptions are logged instead of escaping the event handler.
        /// </summary>
        private void UpdateMarginState()
        {
            try
            {
                bool suppressing = textBuffer.TrackChangesSuppressed;
                if (suppressing && textManager.IsOverviewMarginEnabled)
                {
                    Visibility = Visibility.Visible;
                }
                else
                {
                    Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception e)
            {
                Utils.Log.ReportException(e);
            }
        }

        private void OnLayoutChanged(object sender, TextViewLayoutChangedEventArgs e)
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            try
            {
                Rect bounds = new Rect(0, 0, ActualWidth, ActualHeight);
                // Drawing is skipped until the control is loaded, since the scroll bar used for
                // mapping is fetched in OnLoaded.
                if (IsLoaded)
                {
                    // drawing margin background
                    dc.DrawRectangle(textView.Background, null, bounds);

                    ITextSnapshot textSnapshot = textView.TextBuffer.CurrentSnapshot;

                    DrawMarkers(dc, textSnapshot, commonMarkers);
                }
            }
            catch (Exception e)
            {
                Utils.Log.ReportException(e);
            }
        }

        /// <summary>
        /// Modified and Removed share the changed color; any other type falls back to yellow.
        /// </summary>
        private Color GetMarkerColor(MarkerType type)
        {
            switch (type)
            {
                case MarkerType.Added:
                    return colorProvider.AddedMarker;
                case MarkerType.Modified:
                    return colorProvider.ChangedMarker;
                case MarkerType.Removed:
                    return colorProvider.ChangedMarker;
                case MarkerType.Incremental:
                    return colorProvider.IncrementalMarker;
            }
            return Colors.Yellow;
        }

        private void DrawMarkers(DrawingContext dc, ITextSnapshot textSnapshot, WpfQuickDiffMarker[] markers)
        {
            foreach (WpfQuickDiffMarker marker in markers)
            {
                // Marker spans may belong to an older snapshot; EdgeInclusive makes text inserted
                // at either edge widen the span.
                SnapshotSpan markerSpan = marker.Span.TranslateTo(textSnapshot, SpanTrackingMode.EdgeInclusive);

                DrawMarker(dc, markerSpan, marker.Type);
            }
        }

        /// <summary>
        /// When the track starts at 0, the scroll bar's coordinate is rescaled into the area
        /// between the two arrow buttons. Example with arrow height 17 and ActualHeight 500:
        /// extentWindow is 466, and y 100 becomes 17 + 100 * 466 / 500 = 110.2. A window too short
        /// to hold both arrows maps every position to the middle.
        /// </summary>
        private double GetYCoordinateOfBufferPosition(SnapshotPoint buffPos)
        {
            double y = scrollBar.GetYCoordinateOfBufferPosition(buffPos);

            if (scrollBar.TrackSpanTop > 0.0)
            {
                return y;
            }
            else
            {
                double arrow = System.Windows.Forms.SystemInformation.VerticalScrollBarArrowHeight;
                double extentWindow = ActualHeight - 2 * arrow;

                if (extentWindow < 0.001)
                {
                    return ActualHeight / 2;
                }

                return arrow + y * extentWindow / ActualHeight;
            }
        }

        /// <summary>
        /// Inverse of GetYCoordinateOfBufferPosition: with the same numbers, pos 110.2 becomes 500
        /// * (110.2 - 17) / 466 = 100 before the scroll bar converts it to a buffer position.
        /// </summary>
        private SnapshotPoint GetBufferPositionOfYCoordinate(double pos)
        {
            if (scrollBar.TrackSpanTop > 0.0)
            {
                return scrollBar.GetBufferPositionOfYCoordinate(pos);
            }
            else
            {
                double arrow = System.Windows.Forms.SystemInformation.VerticalScrollBarArrowHeight;
                double extentWindow = ActualHeight - 2 * arrow;

                if (extentWindow < 0.001)
                {
                    return scrollBar.GetBufferPositionOfYCoordinate(ActualHeight / 2);
                }

                pos = ActualHeight * (pos - arrow) / extentWindow;

                return scrollBar.GetBufferPositionOfYCoordinate(pos);
            }
        }

        /// <summary>
        /// The mapped start and end give the rectangle's vertical extent, clamped to the control
        /// and inset one pixel from each side.
        /// </summary>
        private void DrawMarker(DrawingContext dc, SnapshotSpan span, MarkerType markerType)
        {
            double yPosStart = GetYCoordinateOfBufferPosition(span.Start);
            double yPosEnd = GetYCoordinateOfBufferPosition(span.End);
            double height = yPosEnd - yPosStart;

            double minHeight = 3.0;

            // Short ranges are widened to 3 pixels around their center, so start 100 and end 101
            // become 99 to 102 and stay visible.
            if (height < minHeight)
            {
                yPosStart -= (minHeight - height) / 2;
                yPosEnd = yPosStart + minHeight;
            }

            Rect rect;
            // Removed markers are drawn as a 2-pixel bar centered on the start position, ignoring
            // the end.
            if (markerType == MarkerType.Removed)
            {
                Point upperLeftCorner = new Point(1, Math.Max(0.0, yPosStart - 1));
                Point lowerRightCorner = new Point(ActualWidth - 1, Math.Min(ActualHeight, yPosStart + 1));

                rect = new Rect(upperLeftCorner, lowerRightCorner);
            }
            else
            {
                Point upperLeftCorner = new Point(1, Math.Max(0.0, yPosStart));
                Point lowerRightCorner = new Point(ActualWidth - 1, Math.Min(ActualHeight, yPosEnd));

                rect = new Rect(upperLeftCorner, lowerRightCorner);
            }

            // Guidelines on all four edges snap the rectangle to device pixels so thin markers
            // render sharp rather than blurred; Pop removes the set after the fill.
            GuidelineSet guidelines = new GuidelineSet();
            guidelines.GuidelinesY.Add(rect.Top);
            guidelines.GuidelinesY.Add(rect.Bottom);
            guidelines.GuidelinesX.Add(rect.Left);
            guidelines.GuidelinesX.Add(rect.Right);
            dc.PushGuidelineSet(guidelines);

            dc.DrawRectangle(new SolidColorBrush(GetMarkerColor(markerType)), null, rect);

            dc.Pop();
        }

        /// <summary>
        /// Guards the IWpfTextViewMargin members so they fail with ObjectDisposedException after
        /// Dispose.
        /// </summary>
        private void ThrowIfDisposed()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(MarginName);
            }
        }

        public FrameworkElement VisualElement
        {
            get
            {
                ThrowIfDisposed();
                return this;
            }
        }

        public double MarginSize
        {
            get
            {
                ThrowIfDisposed();
                return ActualWidth;
            }
        }

        public bool Enabled
        {
            get
            {
                ThrowIfDisposed();
                return Visibility != Visibility.Collapsed;
            }
        }

        public ITextViewMargin GetTextViewMargin(string marginName)
        {
            // Answers only to the name "PriveLix QuickDiff Margin"; any other name yields null.
            return marginName == "PriveLix QuickDiff Margin" ? this : null;
        }

        public void Dispose()
        {
            // Repeated calls do nothing; the first one detaches every handler the margin attached
            // to the buffer, the view, itself and the scroll bar.
            if (!isDisposed)
            {
                 GC.SuppressFinalize(this);

                if (textBuffer != null)
                {
                    textBuffer.OnMarkersUpdated -= OnMarkersUpdated;
                    textBuffer.OnTrackChangesSuppressingUpdated -= OnTrackChangesSuppressingUpdated;
                }

                textView.LayoutChanged -= OnLayoutChanged;
                Loaded -= OnLoaded;

                if (scrollBar != null)
                {
                    scrollBar.TrackSpanChanged -= ScrollBarTrackSpanChanged;
                    // Clearing the reference makes TrackMouse return early after disposal.
                    scrollBar = null;
                }

                isDisposed = true;
            }
        }

        /// <summary>
        /// Converts the pointer's y position to a buffer position and scrolls the view to center
        /// it; nothing happens before the scroll bar is known.
        /// </summary>
        private void TrackMouse(Point mousePoint)
        {
            if (scrollBar == null)
            {
                return;
            }

            SnapshotPoint mousePos = GetBufferPositionOfYCoordinate(mousePoint.Y);
            textView.ViewScroller.EnsureSpanVisible(new SnapshotSpan(mousePos, 0), EnsureSpanVisibleOptions.AlwaysCenter);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            try
            {
                // Capturing the mouse lets OnMouseMove keep scrolling while the button is held,
                // even outside the margin, until OnMouseLeftButtonUp releases it.
                CaptureMouse();
                TrackMouse(e.GetPosition(this));
            }
            catch (Exception ex)
            {
                Utils.Log.ReportException(ex);
            } 
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            try
            {
                if (IsMouseCaptured)
                {
                    TrackMouse(e.GetPosition(this));
                }
            }
            catch (Exception ex)
            {
                Utils.Log.ReportException(ex);
            } 
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            try
            {
                ReleaseMouseCapture();
            }
            catch (Exception ex)
            {
                Utils.Log.ReportException(ex);
            } 
        }
    }
}
