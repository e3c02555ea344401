/*
 * Connects shell text views to the WPF editor. The overrides that take an interface ITextView
 * convert its Internal shell view into an IWpfTextView through the adapters factory. They then use
 * the internal helpers to read the visible line range or to move the caret. EnsureLinesVisible
 * opens collapsed outlining regions over a line range and scrolls that range into view. The buffer
 * factory and marker type mapping overrides supply what AbstractTextManager builds on.
 */
using System;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.Text.Operations;
using Microsoft.VisualStudio.TextManager.Interop;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    public class WpfTextManager : AbstractTextManager
    {
        private readonly Lazy<IVsEditorAdaptersFactoryService> adaptersFactory;
        private readonly Lazy<IOutliningManagerService> outliningManagerService;

        public WpfTextManager(IVsRunningDocumentTable docTable, IVsTextManager textManager, Lazy<IVsEditorAdaptersFactoryService> adaptersFactory,
            Lazy<ITextDocumentFactoryService> documentFactoryService, Lazy<ITextUndoHistoryRegistry> textUndoHistoryRegistry,
            Lazy<IOutliningManagerService> outliningManagerService)
            : base(docTable, textManager, adaptersFactory, documentFactoryService, textUndoHistoryRegistry)
        {
            this.adaptersFactory = adaptersFactory;
            this.outliningManagerService = outliningManagerService;
        }

        internal void EnsureLinesVisible(IWpfTextView wpfTextView, int startLine, int endLine)
        {
            // Throws when called off the UI thread; GetVisibleLines and NavigateToLineAndColumn
            // make no such check.
            ThreadHelper.ThrowIfNotOnUIThread(nameof(EnsureLinesVisible));

            ITextSnapshot textSnapshot = wpfTextView.TextSnapshot;
            // The span runs from the start of startLine to the end of endLine, both zero-based,
            // and excludes the final line break. An endLine below startLine makes the SnapshotSpan
            // constructor throw.
            var span = new SnapshotSpan(textSnapshot.GetLineFromLineNumber(startLine).Start, textSnapshot.GetLineFromLineNumber(endLine).End);
            IOutliningManager outliningManager = this.outliningManagerService.Value.GetOutliningManager(wpfTextView);

            // The predicate accepts every collapsed region that intersects the span, so all of
            // them open. When the view has no outlining manager, this step is skipped and only the
            // scrolling happens.
            outliningManager?.ExpandAll(span, collapsed => true);

            wpfTextView.ViewScroller.EnsureSpanVisible(span);
        }

        internal LineSpan GetVisibleLines(IWpfTextView wpfTextView)
        {
            IWpfTextViewLineCollection textViewLines = wpfTextView.TextViewLines;
            ITextSnapshot textSnapshot = wpfTextView.TextSnapshot;

            // The first and last formatted lines may be only partly visible. Their positions are
            // mapped to snapshot line numbers, so a collapsed region inside the view widens the
            // range.
            int startLine = textSnapshot.GetLineNumberFromPosition(textViewLines.FirstVisibleLine.Start);
            int endLine = textSnapshot.GetLineNumberFromPosition(textViewLines.LastVisibleLine.End);

            return new LineSpan(startLine, endLine);
        }

        internal void NavigateToLineAndColumn(IWpfTextView wpfTextView, int line, int column)
        {
            // A VirtualSnapshotPoint lets column go past the end of the line. For example, column
            // 10 on a 4-character line places the caret 6 virtual spaces beyond the end.
            var point = new VirtualSnapshotPoint(wpfTextView.TextSnapshot.GetLineFromLineNumber(line), column);

            // The selection is cleared first so that only the caret remains at the target.
            wpfTextView.Selection.Clear();
            wpfTextView.Caret.MoveTo(point);
            wpfTextView.ViewScroller.EnsureSpanVisible(new VirtualSnapshotSpan(point, point), EnsureSpanVisibleOptions.AlwaysCenter);
        }

        /// <summary>
        /// Built on the first GetMarkerTypeMapping call and cached. Its order is added, changed,
        /// deleted, incremental, as fixed by the initializer.
        /// </summary>
        private int[] markerTypeMapping;

        protected override AbstractTextBuffer CreateTextBuffer(IVsTextLines textLines)
        {
            return new TextBuffer(textLines, VsTextManager, this, MainThread);
        }

        protected override int[] GetMarkerTypeMapping()
        {
            return this.markerTypeMapping ??= new[]
            {
                GetMarkerType(typeof(LineAddedMarkerType)),
                GetMarkerType(typeof(LineChangedMarkerType)),
                GetMarkerType(typeof(LineDeletedMarkerType)),
                GetMarkerType(typeof(IncrementalMarkerType))
            };
        }

        public override void GetVisibleLines(PriveLix.VS.Interface.ITextView textView, out int startLine, out int endLine)
        {
            // textView.Internal is cast to IVsTextView, so it must hold a shell text view. The out
            // values are zero-based snapshot line numbers.
            LineSpan lines = GetVisibleLines(this.adaptersFactory.Value.GetWpfTextView((IVsTextView)textView.Internal));
            startLine = lines.StartLine;
            endLine = lines.StopLine;
        }

        public override void NavigateToLineAndColumn(PriveLix.VS.Interface.ITextView textView, int line, int column)
        {
            NavigateToLineAndColumn(this.adaptersFactory.Value.GetWpfTextView((IVsTextView)textView.Internal), line, column);
        }

        /// <summary>
        /// Returns null when no WPF view lies behind the shell view, and WindowFrame's view getters
        /// pass that null on to their callers.
        /// </summary>
        internal override PriveLix.VS.Interface.ITextView TryCreateTextViewAdapter(IVsTextView vsTextView)
        {
            IWpfTextView wpfTextView = this.adaptersFactory.Value.GetWpfTextView(vsTextView);

            if (wpfTextView == null)
            {
                return null;
            }
            else
            {
                return new TextViewAdapter(this, vsTextView, wpfTextView);
            }
        }

    }
}
