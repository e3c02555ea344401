/*
 * Wraps a Visual Studio comparison window frame so callers can activate it, step through
 * differences, copy a caret and visible line range into it, and be told when the diff is
 * recomputed or the frame closes. The constructor registers this object for frame notifications
 * and subscribes to the difference buffer's SnapshotDifferenceChanged event. Both are undone only
 * when OnShow reports that the frame closed. Navigation and SetViewState need a computed snapshot
 * difference and throw InvalidOperationException until one exists. SetViewState works in
 * right-buffer line numbers. In inline mode it maps the span and caret into the inline snapshot
 * before moving the view.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Shell.Interop;
using ITextDocumentFactoryService = Microsoft.VisualStudio.Text.ITextDocumentFactoryService;
using Microsoft.VisualStudio.Text.Differencing;
using PriveLix.VS;
using PriveLix.VS.Interface;
using PriveLix.Utils;

namespace PriveLix.VS
{
    public class DiffWindow : IDiffWindow, IVsWindowFrameNotify
    {
        /// <summary>
        /// Frame wrapper used to register for notifications, to show the window and as the value
        /// GetWindowFrame returns.
        /// </summary>
        private readonly WindowFrame windowFrame;
        /// <summary>
        /// Cookie returned by Advise in the constructor; Unadvise needs it when OnShow sees the
        /// close.
        /// </summary>
        private readonly uint frameNotifyCookie;
        private readonly IDifferenceViewer differenceViewer;

        /// <summary>
        /// Raised from OnShow on FRAMESHOW_WinClosed, after the buffer handler is detached and
        /// notifications are unadvised.
        /// </summary>
        public event DiffWindowClosedDelegate Closed;

        /// <summary>
        /// Raised each time the difference buffer recomputes its snapshot difference; it shares the
        /// close delegate type, so handlers receive only this window.
        /// </summary>
        public event DiffWindowClosedDelegate DiffChanged;

        /// <summary>
        /// Passes no encoding hint and no document factory, so the main constructor leaves both
        /// documents' encodings as they are.
        /// </summary>
        public DiffWindow(IVsWindowFrame frame)
            : this(new WindowFrame(frame), DiffWindowEncodingHint.None, null)
        {
        }

        /// <summary>
        /// The encoding hint names the side whose document encoding the other side's document takes.
        /// </summary>
        public DiffWindow(WindowFrame windowFrame, DiffWindowEncodingHint encodingHint, ITextDocumentFactoryService documentFactoryService)
        {
            this.windowFrame = windowFrame;
            // Registration happens before anything else so OnShow can see the close; the cookie is
            // kept for Unadvise.
            this.windowFrame.Advise(this, out this.frameNotifyCookie);
            // The cast requires the frame to host a difference code window; any other code window
            // makes it throw InvalidCastException.
            IVsDifferenceCodeWindow vsDifferenceCodeWindow = (IVsDifferenceCodeWindow)VsWindowFrameHelpers.GetCodeWindow(windowFrame.Frame);
            this.differenceViewer = vsDifferenceCodeWindow.DifferenceViewer;
            // Stays attached until OnShow handles the close, and forwards every recompute to
            // DiffChanged.
            this.differenceViewer.DifferenceBuffer.SnapshotDifferenceChanged += OnSnapshotDifferenceChanged;

            var left = this.differenceViewer.DifferenceBuffer.LeftBuffer;
            var right = this.differenceViewer.DifferenceBuffer.RightBuffer;
            // After this swap, right always names the document whose encoding is copied and left
            // the one that receives it. With UseLeftDocEncoding, right becomes the original left
            // buffer, so the original right document takes the left encoding; any other non-None
            // hint keeps the order.
            if (encodingHint == DiffWindowEncodingHint.UseLeftDocEncoding)
                (left, right) = (right, left);
            // Copies the encoding only when a hint is given, a factory exists and both buffers are
            // backed by text documents; if any check fails, nothing changes and nothing is
            // reported.
            if (encodingHint != DiffWindowEncodingHint.None && documentFactoryService != null
                && documentFactoryService.TryGetTextDocument(right, out Microsoft.VisualStudio.Text.ITextDocument source)
                && documentFactoryService.TryGetTextDocument(left, out Microsoft.VisualStudio.Text.ITextDocument target))
                target.Encoding = source.Encoding;
        }

        /// <summary>
        /// True once the difference buffer has computed its first snapshot difference; navigation
        /// and SetViewState check it.
        /// </summary>
        public bool IsDiffInitialized
        {
            get
            {
                IDifferenceBuffer buffer = this.differenceViewer.DifferenceBuffer;
                return buffer.CurrentSnapshotDifference != null;
            }
        }

        public void Activate()
        {
            this.windowFrame.Show();
        }

        public IWindowFrame GetWindowFrame()
        {
            return this.windowFrame;
        }

        /// <summary>
        /// A plain flag, not a counter: one UnsuppressViewSynchronization call undoes any number of
        /// suppress calls.
        /// </summary>
        private bool viewSynchronizationSuppressed;

        /// <summary>
        /// While suppressed (a reload of the base file closes and reopens the diff), SetViewState
        /// leaves the views alone.
        /// </summary>
        public void SuppressViewSynchronization()
        {
            this.viewSynchronizationSuppressed = true;
        }

        public void UnsuppressViewSynchronization()
        {
            this.viewSynchronizationSuppressed = false;
        }

        /// <summary>
        /// The line numbers and caret line are zero-based line numbers in the right buffer's
        /// current snapshot, and numbers outside it throw from GetLineFromLineNumber. While
        /// suppressed, the call returns before the initialization check, so it does not throw then.
        /// </summary>
        public void SetViewState(int firstVisibleLine, int lastVisibleLine, TextPosition caretPosition)
        {
            if (this.viewSynchronizationSuppressed)
                return;

            ThrowIfDiffIsNotInitialized();

            // Both positions are built in the right buffer first, because the inline mapping below
            // only takes right-buffer points.
            var caretSnapshotPoint = GetRightViewCaretPosition(caretPosition);
            var visibleSnapshotSpan = GetRightViewVisibleSpan(firstVisibleLine, lastVisibleLine);

            // The inline view shows a different snapshot, so the span ends and the caret are
            // mapped through the snapshot difference. Side-by-side mode moves the right view only;
            // this method never moves the left view.
            if (this.differenceViewer.ViewMode == DifferenceViewMode.Inline)
            {
                var inlineVisibleSnapshotSpan = MapVisibleSpanToInlineView(visibleSnapshotSpan);
                var inlineCaretSnapshotPoint = MapCaretPositionToInlineView(caretSnapshotPoint);
                AdjustViewState(this.differenceViewer.InlineView, inlineVisibleSnapshotSpan, inlineCaretSnapshotPoint);
                return;
            }

            AdjustViewState(this.differenceViewer.RightView, visibleSnapshotSpan, caretSnapshotPoint);
        }

        public bool GoToNextDifference()
        {
            ThrowIfDiffIsNotInitialized();
            // Passes false as the viewer's wrap argument and returns whether the viewer moved.
            return this.differenceViewer.ScrollToNextChange(false);
        }

        public bool GoToPreviousDifference()
        {
            ThrowIfDiffIsNotInitialized();
            return this.differenceViewer.ScrollToPreviousChange(false);
        }

        #region IVsWindowFrameNotify implementation

        /// <summary>
        /// Acts only on FRAMESHOW_WinClosed; every other show state returns S_OK unchanged.
        /// Exceptions are logged and not rethrown, so the shell still gets S_OK.
        /// </summary>
        public int OnShow(int fShow)
        {
            switch ((__FRAMESHOW)fShow)
            {
                case __FRAMESHOW.FRAMESHOW_WinClosed:
                    try
                    {
                        // Detaching first means no DiffChanged can arrive after Closed handlers
                        // have run.
                        this.differenceViewer.DifferenceBuffer.SnapshotDifferenceChanged -= OnSnapshotDifferenceChanged;
                        this.windowFrame.Unadvise(this.frameNotifyCookie);

                        // Closed runs synchronously inside the shell's close notification.
                        if (this.Closed != null)
                            this.Closed.Invoke(this);
                    }
                    catch (Exception exception)
                    {
                        Log.ReportException(exception);
                    }
                    break;
            }
            return VSConstants.S_OK;
        }

        public int OnMove()
        {
            return VSConstants.S_OK;
        }

        public int OnSize()
        {
            return VSConstants.S_OK;
        }

        public int OnDockableChange(int fDockable)
        {
            return VSConstants.S_OK;
        }

        #endregion

        /// <summary>
        /// The event arguments are dropped; listeners read the new state from the viewer
        /// themselves.
        /// </summary>
        private void OnSnapshotDifferenceChanged(object sender, SnapshotDifferenceChangeEventArgs snapshotDifferenceChangeEventArgs)
        {
            if (this.DiffChanged != null)
                this.DiffChanged.Invoke(this);
        }

        private void ThrowIfDiffIsNotInitialized()
        {
            if (!IsDiffInitialized)
                throw new InvalidOperationException("Snapshot difference for the difference buffer has not been computed yet.");
        }

        private Microsoft.VisualStudio.Text.SnapshotSpan GetRightViewVisibleSpan(int firstVisibleLine, int lastVisibleLine)
        {
            var snapshot = this.differenceViewer.RightView.TextBuffer.CurrentSnapshot;

            return new Microsoft.VisualStudio.Text.SnapshotSpan(
                snapshot.GetLineFromLineNumber(firstVisibleLine).Start,
                snapshot.GetLineFromLineNumber(lastVisibleLine).End);
        }

        /// <summary>
        /// A column past the end of the line becomes virtual space: column 7 on a 4-character line
        /// gives the line end plus 3 virtual spaces.
        /// </summary>
        private Microsoft.VisualStudio.Text.VirtualSnapshotPoint GetRightViewCaretPosition(TextPosition caretPosition)
        {
            var snapshot = this.differenceViewer.RightView.TextBuffer.CurrentSnapshot;
            return new Microsoft.VisualStudio.Text.VirtualSnapshotPoint(snapshot.GetLineFromLineNumber(caretPosition.Line), caretPosition.Column);
        }

        private static void AdjustViewState(Microsoft.VisualStudio.Text.Editor.ITextView textView, Microsoft.VisualStudio.Text.SnapshotSpan visibleSnapshotSpan, Microsoft.VisualStudio.Text.VirtualSnapshotPoint caretSnapshotPoint)
        {
            // The correct order is:
            //   - caret position
            //   - viewport.
            AdjustCaretPosition(textView, caretSnapshotPoint);
            AdjustViewport(textView, visibleSnapshotSpan, caretSnapshotPoint);
        }

        /// <summary>
        /// Scrolls so the span's start is at the top of the view. Only then, and only if the caret
        /// lies in the span, it scrolls as little as possible to show the caret; a caret outside
        /// the span stays off screen.
        /// </summary>
        private static void AdjustViewport(Microsoft.VisualStudio.Text.Editor.ITextView textView, Microsoft.VisualStudio.Text.SnapshotSpan visibleSnapshotSpan, Microsoft.VisualStudio.Text.VirtualSnapshotPoint caretSnapshotPoint)
        {
            textView.ViewScroller.EnsureSpanVisible(visibleSnapshotSpan, Microsoft.VisualStudio.Text.Editor.EnsureSpanVisibleOptions.ShowStart);

            // SnapshotSpan.Contains excludes the end, so a caret at the very end of the last
            // visible line counts as outside and is not scrolled to.
            if (visibleSnapshotSpan.Contains(caretSnapshotPoint.Position))
            {
                var caretVisibleSpan = new Microsoft.VisualStudio.Text.VirtualSnapshotSpan(caretSnapshotPoint, caretSnapshotPoint);
                textView.ViewScroller.EnsureSpanVisible(caretVisibleSpan, Microsoft.VisualStudio.Text.Editor.EnsureSpanVisibleOptions.MinimumScroll);
            }
        }

        private static void AdjustCaretPosition(Microsoft.VisualStudio.Text.Editor.ITextView textView, Microsoft.VisualStudio.Text.VirtualSnapshotPoint caretSnapshotPoint)
        {
            // Clears the selection first so the caret move doesn't leave an old selection behind.
            textView.Selection.Clear();
            textView.Caret.MoveTo(caretSnapshotPoint);
        }

        /// <summary>
        /// Only the two ends are mapped. Left-side lines that the inline snapshot places between
        /// them become part of the span.
        /// </summary>
        private Microsoft.VisualStudio.Text.SnapshotSpan MapVisibleSpanToInlineView(Microsoft.VisualStudio.Text.SnapshotSpan visibleSnapshotSpan)
        {
            var snapshotDifference = this.differenceViewer.DifferenceBuffer.CurrentSnapshotDifference;

            return new Microsoft.VisualStudio.Text.SnapshotSpan(
                snapshotDifference.MapToInlineSnapshot(visibleSnapshotSpan.Start),
                snapshotDifference.MapToInlineSnapshot(visibleSnapshotSpan.End));
        }

        /// <summary>
        /// Virtual spaces are carried over unchanged; only the buffer position is mapped.
        /// </summary>
        private Microsoft.VisualStudio.Text.VirtualSnapshotPoint MapCaretPositionToInlineView(Microsoft.VisualStudio.Text.VirtualSnapshotPoint caretSnapshotPoint)
        {
            var snapshotDifference = this.differenceViewer.DifferenceBuffer.CurrentSnapshotDifference;

            return new Microsoft.VisualStudio.Text.VirtualSnapshotPoint(
                snapshotDifference.MapToInlineSnapshot(caretSnapshotPoint.Position),
                caretSnapshotPoint.VirtualSpaces);
        }
    }
}
