/*
 * Presents one editor view through the program's ITextView interface, holding both the IVsTextView
 * and the WPF view of that editor. Caret, selection and focus calls go through IVsTextView,
 * require the UI thread and throw on failing HRESULTs. Navigation, visible lines and the text
 * buffer are delegated to WpfTextManager along with the WPF view.
 */
namespace PriveLix.VS
{
    using System;

    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.Text.Editor;
    using Microsoft.VisualStudio.TextManager.Interop;

    using PriveLix.VS.Interface;

    internal class TextViewAdapter : PriveLix.VS.Interface.ITextView
    {
        private readonly WpfTextManager textManager;
        private readonly IVsTextView vsTextView;
        private readonly IWpfTextView wpfTextView;

        internal IVsTextView VsTextView
        {
            get { return this.vsTextView; }
        }

        /// <summary>
        /// Exposes the IVsTextView as an untyped object for callers that only see the interface.
        /// </summary>
        public object Internal
        {
            get { return this.vsTextView; }
        }

        public TextViewAdapter(WpfTextManager textManager, IVsTextView vsTextView, IWpfTextView wpfTextView)
        {
            this.textManager = textManager;
            this.vsTextView = vsTextView;
            this.wpfTextView = wpfTextView;
        }

        public TextPosition GetCaretPosition()
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetCaretPosition));

            var hr = this.vsTextView.GetCaretPos(out var line, out var column);
            ErrorHandler.ThrowOnFailure(hr);

            return new TextPosition(line, column);
        }

        public TextPositionSpan GetSelection()
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetSelection));

            var hr = this.vsTextView.GetSelection(out var anchorLine, out var anchorColumn, out var currentLine,
                out var currentColumn);
            ErrorHandler.ThrowOnFailure(hr);

            // Puts the selection in document order, because the anchor lies after the caret when
            // text is selected backwards. For example, anchor (5,2) and caret (3,7) give min (3,7)
            // and max (5,2). On one line the columns decide, and equal positions count as anchor
            // first.
            var anchorFirst = anchorLine < currentLine || (anchorLine == currentLine && anchorColumn <= currentColumn);
            var min = anchorFirst ? new TextPosition(anchorLine, anchorColumn) : new TextPosition(currentLine, currentColumn);
            var max = anchorFirst ? new TextPosition(currentLine, currentColumn) : new TextPosition(anchorLine, anchorColumn);

            return new TextPositionSpan(min, max);
        }

        public void ActivateView()
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(ActivateView));
            // Moves keyboard focus into this editor view and throws if the request fails.
            var hr = this.vsTextView.SendExplicitFocus();
            ErrorHandler.ThrowOnFailure(hr);
        }

        public void NavigateToLineAndColumn(int line, int column)
        {
            this.textManager.NavigateToLineAndColumn(this.wpfTextView, line, column);
        }

        public LineSpan GetVisibleLines()
        {
            return this.textManager.GetVisibleLines(this.wpfTextView);
        }

        public void EnsureLinesVisible(int startLine, int endLine)
        {
            this.textManager.EnsureLinesVisible(this.wpfTextView, startLine, endLine);
        }

        public ITextBuffer GetTextBuffer()
        {
            var buffer = this.textManager.GetTextBufferAdapterForView(this.wpfTextView);
            return buffer;
        }
    }
}
