/*
 * Snapshot and document of a text buffer that keeps no versions of its own and is read through its
 * read lock (the classic editor buffer). The snapshot copies the lines when it is taken; its markers
 * go to the buffer through the lock, and the edited area is kept by the buffer (in the box it hands
 * over) and shown as one incremental-change marker, as the quick diff shows typed lines.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace PriveLix.VS.Interface
{
    public class LockedTextBufferSnapshot : ITextBufferSnapshot
    {
        private readonly StrongBox<LineSpan> editedArea;
        private readonly LineData[] lines;

        public LockedTextBufferSnapshot(ITextBuffer textBuffer, int version, StrongBox<LineSpan> editedArea)
        {
            TextBuffer = textBuffer;
            Version = version;
            this.editedArea = editedArea;

            using (ILockedTextBuffer lockedBuffer = textBuffer.GetReadLock())
            {
                lines = new LineData[lockedBuffer.GetLineCount()];
                for (int i = 0; i < lines.Length; i++)
                {
                    EolType eolType;
                    string text = lockedBuffer.GetLine(i, out eolType);
                    lines[i] = new LineData(text, eolType);
                }
            }
        }

        public int Version { get; }

        public ITextBuffer TextBuffer { get; }

        public void SetMarkers(IReadOnlyList<Marker> markers)
        {
            Marker[] array = new Marker[markers.Count];
            for (int i = 0; i < array.Length; i++)
                array[i] = markers[i];

            using (ILockedTextBuffer lockedBuffer = TextBuffer.GetReadLock())
                lockedBuffer.SetMarkers(array);
        }

        public LineSpan GetEditedArea()
        {
            return editedArea.Value;
        }

        public void SetEditedArea(LineSpan editedArea)
        {
            this.editedArea.Value = editedArea;

            Marker[] markers = editedArea == null
                ? new Marker[0]
                : new Marker[] { new Marker(MarkerType.IncrementalChange, editedArea.StartLine, editedArea.StopLine, -1, -1, null) };
            using (ILockedTextBuffer lockedBuffer = TextBuffer.GetReadLock())
                lockedBuffer.SetIncrementalMarkers(markers);
        }

        public int GetLineCount()
        {
            return lines.Length;
        }

        public LineData GetLine(int line)
        {
            return lines[line];
        }
    }

    public class LockedTextBufferDocument : ITextDocument
    {
        private readonly ITextBuffer textBuffer;

        public LockedTextBufferDocument(ITextBuffer textBuffer)
        {
            this.textBuffer = textBuffer;
        }

        public string GetDocumentPath()
        {
            using (ILockedTextBuffer lockedBuffer = textBuffer.GetReadLock())
                return lockedBuffer.GetDocumentPath();
        }

        public Encoding GetEncoding()
        {
            using (ILockedTextBuffer lockedBuffer = textBuffer.GetReadLock())
                return lockedBuffer.GetEncoding();
        }
    }
}
