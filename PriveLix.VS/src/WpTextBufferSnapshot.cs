/*
 * Gives read access to one fixed state of an editor buffer and routes marker updates and undoable
 * edits through the owning WpfTextBuffer. The constructor captures the data buffer and its current
 * snapshot once. Line counts, lengths and text therefore describe that moment even if the buffer
 * is edited afterwards, and markers are placed against that same snapshot.
 */
using System;
using System.Text;
using System.Threading;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Operations;
using PriveLix.VS.Interface;

using ITextBuffer = Microsoft.VisualStudio.Text.ITextBuffer;
namespace PriveLix.VS
{
    public class WpTextBufferSnapshot : ITextBufferSnapshot
    {
        protected readonly WpfTextBuffer owner;
        readonly Thread mainThread;
        ITextBuffer wpfTextBuffer;
        ITextSnapshot wpfTextSnapshot;

        public WpTextBufferSnapshot(WpfTextBuffer owner, Thread mainThread)
        {
            this.owner = owner;
            this.mainThread = mainThread;
            this.wpfTextBuffer = owner.GetWpfDataBuffer();
            // Taken once here. Later edits create new snapshots, which this object does not see.
            this.wpfTextSnapshot = this.wpfTextBuffer.CurrentSnapshot;
        }

        public void Dispose()
        {
            // NOOP
        }

        /// <summary>
        /// Replaces markers of both kinds. Full and incremental markers are cleared first with
        /// empty arrays, then only the full set is applied, so earlier incremental markers do not
        /// survive.
        /// </summary>
        public void SetMarkers(Marker[] markers)
        {
            this.AssertMainThread();

            // Remove previous markers first.
            this.owner.SetMarkers(new Marker[0],this.wpfTextSnapshot);
            this.owner.SetIncrementalMarkers(new Marker[0],this.wpfTextSnapshot);
            this.owner.SetMarkers(markers, this.wpfTextSnapshot);
        }

        /// <summary>
        /// Clears only the incremental markers before applying the new ones; full markers are left
        /// untouched.
        /// </summary>
        public void SetIncrementalMarkers(Marker[] markers)
        {
            this.AssertMainThread();

            this.owner.SetIncrementalMarkers(new Marker[0], this.wpfTextSnapshot);
            this.owner.SetIncrementalMarkers(markers, this.wpfTextSnapshot);
        }

        public int GetLineCount()
        {
            return this.wpfTextSnapshot.LineCount;
        }

        public int GetLineLength(int line)
        {
            // Line numbers are zero-based, and a number outside 0 to LineCount - 1 makes
            // GetLineFromLineNumber throw.
            return this.wpfTextSnapshot.GetLineFromLineNumber(line).Length;
        }

        public string GetLine(int line, out string eolText)
        {
            ITextSnapshotLine l = this.wpfTextSnapshot.GetLineFromLineNumber(line);
            // GetText excludes the line break, so the break comes back separately and is empty on
            // the last line. The line text followed by eolText rebuilds the original text.
            eolText = l.GetLineBreakText();
            return l.GetText();
        }

        public Encoding GetEncoding()
        {
            return this.owner.GetEncoding();
        }

        public bool IsDiskFile()
        {
            return this.owner.IsDiskFile();
        }

        public string GetDocumentPath()
        {
            return this.owner.GetDocumentPath();
        }

        public ICompoundAction OpenCompoundAction(string name)
        {
            ITextUndoHistoryRegistry textUndoHistoryRegistry = this.owner.GetTextUndoHistoryRegistry();
            ITextUndoHistory textUndoHistory = textUndoHistoryRegistry.RegisterHistory(this.wpfTextBuffer);
            ITextUndoTransaction textUndoTransaction = textUndoHistory.CreateTransaction(name);
            // The transaction already exists when CreateEdit runs, so the catch disposes it if
            // CreateEdit throws. On success, both the edit and the transaction go to
            // CompoundAction.
            try
            {
                ITextEdit textEdit = this.wpfTextBuffer.CreateEdit();
                return new CompoundAction(textEdit, textUndoTransaction);
            }
            catch (Exception)
            {
                textUndoTransaction.Dispose();
                throw;
            }
        }

        void AssertMainThread()
        {
        }
    }
}
