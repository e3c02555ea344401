/*
 * Binds a buffer adapter to one fixed snapshot, so line reads and marker writes made through it
 * refer to the same version of the text. Marker and edited-area setters pass that snapshot down,
 * and the buffer adapter builds its WPF spans from it. OpenCompoundAction pairs a new edit on the
 * buffer with an undo transaction, so a group of changes can be undone as one.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Operations;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    internal class TextBufferSnapshotAdapter : ITextBufferSnapshot
    {
        [SuppressMessage("CodeQuality", "IDE0052:Remove unread private member", Justification = "Compiler-generated code is analyzed")]
        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Compiler-generated code is analyzed")]
        protected readonly TextBufferAdapter textBufferAdapter;
        private readonly Microsoft.VisualStudio.Text.ITextBuffer wpfTextBuffer;
        private readonly ITextSnapshot wpfTextSnapshot;

        public TextBufferSnapshotAdapter(TextBufferAdapter textBufferAdapter, ITextSnapshot textBufferSnapshot)
        {
            this.textBufferAdapter = textBufferAdapter;
            // The underlying buffer is kept alongside the snapshot because edits and undo history
            // belong to the buffer, not to a snapshot.
            this.wpfTextBuffer = textBufferAdapter.DocumentBuffer;
            this.wpfTextSnapshot = textBufferSnapshot;
        }

        /// <summary>
        /// The editor's version number of this snapshot; it stays fixed even as the buffer moves
        /// on.
        /// </summary>
        public int Version => wpfTextSnapshot.Version.VersionNumber;

        public PriveLix.VS.Interface.ITextBuffer TextBuffer => textBufferAdapter;

        public IReadOnlyList<Marker> GetMarkers()
        {
            return textBufferAdapter.GetMarkers(wpfTextSnapshot);
        }

        public void SetMarkers(IReadOnlyList<Marker> markers)
        {
            textBufferAdapter.SetMarkers(markers, wpfTextSnapshot);
        }

        public LineSpan GetEditedArea()
        {
            return textBufferAdapter.GetEditedArea();
        }

        public void SetEditedArea(LineSpan editedArea)
        {
            textBufferAdapter.SetEditedArea(editedArea, wpfTextSnapshot);
        }

        public int GetLineCount()
        {
            return wpfTextSnapshot.LineCount;
        }

        public int GetLineLength(int line)
        {
            var textLine = wpfTextSnapshot.GetLineFromLineNumber(line);
            return textLine.Length;
        }

        /// <summary>
        /// Line numbers are zero-based and must exist in this snapshot; the editor throws for
        /// out-of-range numbers.
        /// </summary>
        public LineData GetLine(int line)
        {
            var textLine = wpfTextSnapshot.GetLineFromLineNumber(line);
            string text = textLine.GetText();
            string lineBreak = textLine.GetLineBreakText();

            // The last line has an empty break text and maps to EOF; any break text not listed
            // maps to NONE.
            EolType eolType = lineBreak switch
            {
                "\r\n" => EolType.CRLF,
                "\r" => EolType.CR,
                "\n" => EolType.LF,
                "\u2028" => EolType.UNI_LINESEP,
                "\u2029" => EolType.UNI_PARASEP,
                "" => EolType.EOF,
                _ => EolType.NONE
            };

            return new LineData(text, eolType);
        }

        /// <summary>
        /// The undo transaction is opened before the edit is created, so both must be completed or
        /// disposed together by the returned action.
        /// </summary>
        public ICompoundAction OpenCompoundAction(string name)
        {
            ITextUndoHistoryRegistry undoHistoryRegistry = textBufferAdapter.GetTextUndoHistoryRegistry();

            ITextUndoHistory undoHistory = undoHistoryRegistry.RegisterHistory(wpfTextBuffer);
            ITextUndoTransaction undoTransaction = undoHistory.CreateTransaction(name);
            try
            {
                // The edit is taken on the buffer's current version, which may be newer than this
                // adapter's snapshot.
                ITextEdit edit = wpfTextBuffer.CreateEdit(EditOptions.None, null, null);
                return new CompoundAction(edit, undoTransaction);
            }
            catch (System.Exception)
            {
                // If the edit cannot be created, the transaction is disposed so no undo
                // transaction is left open, and the error is rethrown.
                undoTransaction.Dispose();
                throw;
            }
        }
    }
}
