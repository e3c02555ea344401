/*
 * Draws change markers for a text view as colored bars in a narrow strip beside the vertical
 * scroll bar, and scrolls the view when the strip is clicked or dragged. The factory builds one
 * margin per non-diff view and hands it the text manager from the quick diff service. The margin
 * pulls its marker list from the view's buffer adapter and refreshes it when the adapter reports
 * new markers. Placement needs the scroll bar margin, which OnLoaded looks up. Visibility follows
 * the adapter's suppression flag together with the manager's overview setting, and Dispose
 * detaches every handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.VisualStudio.ProjectSystem;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
	internal class QuickDiffOverviewMargin : UserControl, IWpfTextViewMargin
	{
		public const string MarginName = "QuickDiff Overview Margin";
		/// <summary>
		/// Requested width in device-independent pixels; DrawMarker insets each bar by one pixel on
		/// both sides, so at this width bars are five pixels wide.
		/// </summary>
		private const int MarginWidth = 7;

		private readonly IWpfTextView textView;

		private readonly ColorProvider colorProvider;
		private readonly IWpfTextViewHost textViewHost;
		private readonly TextBufferAdapter textBuffer;
		private readonly WpfTextManager textManager;

		/// <summary>
		/// Null until OnLoaded finds the host's vertical scroll bar margin, and reset to null by
		/// Dispose; drawing and click-to-scroll do nothing while it is null.
		/// </summary>
		private IVerticalScrollBar scrollBar;

		/// <summary>
		/// Replaced as a whole by UpdateMarkers and read by OnRender; it starts empty, so a render
		/// before the adapter answers draws no markers.
		/// </summary>
		private IReadOnlyCollection<WpfQuickDiffMarker> commonMarkers;

		private bool isDisposed;

		public QuickDiffOverviewMargin(IWpfTextView textView, IWpfTextViewHost textViewHost, ColorProvider colorProvider, WpfTextManager textManager)
		{
			this.Width = MarginWidth;

			this.textView = textView;
			this.colorProvider = colorProvider;
			this.textViewHost = textViewHost;
			this.textManager = textManager;

			this.commonMarkers = new WpfQuickDiffMarker[0];

			this.textView.LayoutChanged += this.OnLayoutChanged;
			this.Loaded += this.OnLoaded;

			this.textBuffer = textManager.GetTextBufferAdapterForView(textView);
			// Without an adapter the margin cannot work, so the constructor throws; the factory
			// catches and logs this, and the view gets no margin.
			if (this.textBuffer == null)
			{
				this.textView.LayoutChanged -= this.OnLayoutChanged;
				throw new NullReferenceException("TextBuffer is null.");
			}
			this.textBuffer.OnMarkersUpdated += this.OnMarkersUpdated;
			this.textBuffer.OnTrackChangesSuppressingUpdated += this.OnTrackChangesSuppressingUpdated;

			this.scrollBar = null;

			this.commonMarkers = this.textBuffer.GetWpfMarkers();

			this.isDisposed = false;

			// Sets the initial visibility; OnTrackChangesSuppressingUpdated recomputes it on each
			// later notification.
			this.UpdateMarginState();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			var textViewMargin = this.textViewHost.GetTextViewMargin("VerticalScrollBar");
			this.scrollBar = textViewMargin as IVerticalScrollBar;
			if (this.scrollBar != null)
			{
				this.scrollBar.TrackSpanChanged += this.ScrollBarTrackSpanChanged;
			}
			this.InvalidateVisual();
		}

		private void ScrollBarTrackSpanChanged(object sender, EventArgs e)
		{
			this.InvalidateVisual();
		}

		private void OnMarkersUpdated(object sender, EventArgs e)
		{
			// Queues the refresh on the control's dispatcher at DataBind priority instead of
			// running it inside the event, so GetWpfMarkers and InvalidateVisual run on the thread
			// that owns this control.
			this.Dispatcher.InvokeAsync(this.UpdateMarkers, DispatcherPriority.DataBind);
		}

		private void OnTrackChangesSuppressingUpdated(object sender, EventArgs e)
		{
			this.UpdateMarginState();
		}

		private void UpdateMarkers()
		{
			var newMarkers = this.textBuffer.GetWpfMarkers();
			// Compares references only: a new collection instance triggers a repaint, while the
			// same instance returned again, even if its contents changed, does not.
			if (this.commonMarkers != newMarkers)
			{
				this.commonMarkers = newMarkers;
				this.InvalidateVisual();
			}
		}

		private void UpdateMarginState()
		{
			try
			{
				var trackChangesSuppressed = this.textBuffer.TrackChangesSuppressed;
				// Shown only when tracking is suppressed and the overview margin is enabled;
				// otherwise Collapsed, which also makes Enabled report false.
				if (trackChangesSuppressed && this.textManager.IsOverviewMarginEnabled)
				{
					this.Visibility = Visibility.Visible;
				}
				else
				{
					this.Visibility = Visibility.Collapsed;
				}
			}
			catch (Exception ex)
			{
				Log.ReportException(ex);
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
				var paintBounds = new Rect(0, 0, this.ActualWidth, this.ActualHeight);
				// Before Loaded nothing is painted, not even the background.
				if (this.IsLoaded)
				{
					dc.DrawRectangle(this.textView.Background, null, paintBounds);

					var textSnapshot = this.textView.TextBuffer.CurrentSnapshot;
					this.DrawMarkers(dc, textSnapshot, this.commonMarkers);
				}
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
				case MarkerType.Modified:
				// Deleted shares the changed color; DrawMarker tells it apart by shape, drawing a
				// thin line instead of a block.
				case MarkerType.Deleted:
					return this.colorProvider.ChangedMarker;
				case MarkerType.Incremental:
					return this.colorProvider.IncrementalMarker;
				default:
					return Colors.Yellow;
			}
		}

		private void DrawMarkers(DrawingContext dc, ITextSnapshot textSnapshot, IEnumerable<WpfQuickDiffMarker> markers)
		{
			foreach (var marker in markers)
			{
				// EdgeInclusive lets the span take in inserts at its ends; mapping through the
				// buffer graph can split one marker into several spans of the view's buffer, or
				// into none, and each is drawn on its own.
				var spans = this.textView.BufferGraph.CreateMappingSpan(marker.Span, SpanTrackingMode.EdgeInclusive);
				var targetSpans = spans.GetSpans(textSnapshot);
				foreach (var targetSpan in targetSpans)
				{
					this.DrawMarker(dc, targetSpan, marker.Type);
				}
			}
		}

		private static double GetYCoordinateOfBufferPosition(IVerticalScrollBar scrollBar, double actualMarginHeight, SnapshotPoint buffPos)
		{
			var pos = scrollBar.GetYCoordinateOfBufferPosition(buffPos);
			if (scrollBar.TrackSpanTop > 0)
			{
				return pos;
			}

			// Here the scroll bar's coordinate is treated as a fraction of the whole margin height
			// and squeezed into the track between the two arrow buttons: height 500 and arrow 17
			// give an extent of 466, so 0 maps to 17, 250 to 250 and 500 to 483.
			var scrollBarArrowHeight = System.Windows.Forms.SystemInformation.VerticalScrollBarArrowHeight;
			var trackSpanExtent = actualMarginHeight - 2 * scrollBarArrowHeight;
			// A margin no taller than two arrows leaves no track, so every position goes to the
			// vertical middle.
			if (trackSpanExtent < 0.001)
			{
				return actualMarginHeight / 2;
			}

			return scrollBarArrowHeight + pos * trackSpanExtent / actualMarginHeight;
		}

		private static SnapshotPoint GetBufferPositionOfYCoordinate(IVerticalScrollBar scrollBar, double actualMarginHeight, double pos)
		{
			if (scrollBar.TrackSpanTop > 0)
			{
				return scrollBar.GetBufferPositionOfYCoordinate(pos);
			}

			var scrollBarArrowHeight = System.Windows.Forms.SystemInformation.VerticalScrollBarArrowHeight;
			var trackSpanExtent = actualMarginHeight - 2 * scrollBarArrowHeight;
			if (trackSpanExtent < 0.001)
			{
				return scrollBar.GetBufferPositionOfYCoordinate(actualMarginHeight / 2);
			}

			// Inverse of the mapping above: with height 500 and arrow 17, y 17 becomes 0 and y 483
			// becomes 500 before the scroll bar turns it into a buffer position.
			pos = actualMarginHeight * (pos - scrollBarArrowHeight) / trackSpanExtent;
			return scrollBar.GetBufferPositionOfYCoordinate(pos);
		}

		private void DrawMarker(DrawingContext dc, SnapshotSpan span, MarkerType markerType)
		{
			if (this.scrollBar == null)
			{
				return;
			}

			var y1 = GetYCoordinateOfBufferPosition(this.scrollBar, this.ActualHeight, span.Start);
			var y2 = GetYCoordinateOfBufferPosition(this.scrollBar, this.ActualHeight, span.End);

			// Minimal marker size is 3 pixels.
			var height = y2 - y1;
			var minHeight = 3;
			// Short spans are widened to 3 pixels around their center: y1 100 and y2 101 become 99
			// and 102.
			if (height < minHeight)
			{
				y1 -= (minHeight - height) / 2;
				y2 = y1 + minHeight;
			}

			Rect bounds;
			// Deletions become a 2-pixel line centered on the start, whatever the span's length;
			// other kinds cover start to end. Both are clamped to the margin height.
			if (markerType == MarkerType.Deleted)
			{
				var p1 = new Point(1, Math.Max(0, y1 - 1));
				var p2 = new Point(this.ActualWidth - 1, Math.Min(this.ActualHeight, y1 + 1));
				bounds = new Rect(p1, p2);
			}
			else
			{
				var p1 = new Point(1, Math.Max(0, y1));
				var p2 = new Point(this.ActualWidth - 1, Math.Min(this.ActualHeight, y2));
				bounds = new Rect(p1, p2);
			}

			// Guidelines snap the rectangle edges to device pixels so bars render crisp; the set
			// applies to this rectangle only and is popped right after it.
			var set = new GuidelineSet();
			set.GuidelinesY.Add(bounds.Top);
			set.GuidelinesY.Add(bounds.Bottom);
			set.GuidelinesX.Add(bounds.Left);
			set.GuidelinesX.Add(bounds.Right);
			dc.PushGuidelineSet(set);
			dc.DrawRectangle(new SolidColorBrush(this.GetMarkerColor(markerType)), null, bounds);
			dc.Pop();
		}

		private void ThrowIfDisposed()
		{
			if (this.isDisposed)
			{
				throw new ObjectDisposedException(QuickDiffOverviewMargin.MarginName);
			}
		}

		#region IWpfTextViewMargin Members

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
			return marginName == QuickDiffOverviewMargin.MarginName ? this : null;
		}

		/// <summary>
		/// Detaches from the adapter, the view, Loaded and the scroll bar; later calls do nothing,
		/// and VisualElement, MarginSize and Enabled then throw ObjectDisposedException.
		/// </summary>
		public void Dispose()
		{
			if (!this.isDisposed)
			{
				GC.SuppressFinalize(this);
				if (this.textBuffer != null)
				{
					this.textBuffer.OnMarkersUpdated -= this.OnMarkersUpdated;
					this.textBuffer.OnTrackChangesSuppressingUpdated -= this.OnTrackChangesSuppressingUpdated;
				}

				this.textView.LayoutChanged -= this.OnLayoutChanged;
				this.Loaded -= this.OnLoaded;

				if (this.scrollBar != null)
				{
					this.scrollBar.TrackSpanChanged -= this.ScrollBarTrackSpanChanged;
					this.scrollBar = null;
				}

				this.isDisposed = true;
			}
		}

		#endregion

		// "Click-to-scroll"
		private void TrackMouse(Point mousePoint)
		{
			if (this.scrollBar == null)
			{
				return;
			}

			var pos = GetBufferPositionOfYCoordinate(this.scrollBar, this.ActualHeight, mousePoint.Y);
			// A zero-length span with MinimumScroll scrolls only as far as needed to bring the
			// clicked position into view.
			this.textView.ViewScroller.EnsureSpanVisible(new SnapshotSpan(pos, 0), EnsureSpanVisibleOptions.MinimumScroll);
		}

		protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);

			try
			{
				// Capturing the mouse keeps move events arriving while dragging outside the strip,
				// so OnMouseMove keeps scrolling until the button is released.
				this.CaptureMouse();
				this.TrackMouse(e.GetPosition(this));
			}
			catch (Exception ex)
			{
				Log.ReportException(ex);
			}
		}

		protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
		{
			base.OnMouseMove(e);

			try
			{
				if (this.IsMouseCaptured)
				{
					this.TrackMouse(e.GetPosition(this));
				}
			}
			catch (Exception ex)
			{
				Log.ReportException(ex);
			}
		}

		protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);

			try
			{
				this.ReleaseMouseCapture();
			}
			catch (Exception ex)
			{
				Log.ReportException(ex);
			}
		}
	}

	/// <summary>
	/// Placed in the vertical scroll bar container after the scroll bar, for text content in
	/// document and embedded peek views.
	/// </summary>
	[Export(typeof(IWpfTextViewMarginProvider))]
	[Name(QuickDiffOverviewMargin.MarginName)]
	[MarginContainer(PredefinedMarginNames.VerticalScrollBarContainer)]
	[Order(After = PredefinedMarginNames.VerticalScrollBar)]
	[ContentType("text")]
	[TextViewRole(PredefinedTextViewRoles.Document)]
	[TextViewRole(PredefinedTextViewRoles.EmbeddedPeekTextView)]
	internal sealed class QuickDiffOverviewMarginFactory : IWpfTextViewMarginProvider
	{
		private readonly IServiceProvider serviceProvider;

		[ImportingConstructor]
		public QuickDiffOverviewMarginFactory([Import(typeof(SVsServiceProvider))] IServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;
		}

		public IWpfTextViewMargin CreateMargin(IWpfTextViewHost textViewHost, IWpfTextViewMargin containerMargin)
		{
			try
			{
				var textView = textViewHost.TextView;
				// Diff views get no margin; a null result means the view opens without it.
				if (textView.Roles.Contains(Microsoft.VisualStudio.Text.Differencing.DifferenceViewerRoles.DiffTextViewRole))
				{
					return null;
				}

				// Every margin shares the text manager held by the quick diff service but gets its
				// own ColorProvider.
				var service = this.serviceProvider.GetService<SQuickDiffService, IQuickDiffService>();
				var textManager = service.GetTextManager();
				var colorProvider = new ColorProvider();
				return new QuickDiffOverviewMargin(textView, textViewHost, colorProvider, textManager);
			}
			catch (Exception ex)
			{
				// Any failure, including the constructor's missing adapter, is logged and yields
				// no margin.
				Log.ReportException(ex);
				return null;
			}
		}
	}
}
