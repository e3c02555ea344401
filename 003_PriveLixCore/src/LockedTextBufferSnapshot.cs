/*
 * The lines of a read-locked editor buffer as a text snapshot, for QuickDiffUtils, which builds the
 * Quick Commit texts from a snapshot. The locked buffer's content stays as it is while the lock is held.
 * The older buffer has no version and no edited area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class LockedTextBufferSnapshot : ITextBufferSnapshot
    {
        private readonly ILockedTextBuffer lockedBuffer;

        public LockedTextBufferSnapshot(ITextBuffer textBuffer, ILockedTextBuffer lockedBuffer)
        {
            this.TextBuffer = textBuffer;
            this.lockedBuffer = lockedBuffer;
        }

        public int Version => throw new NotSupportedException();

        public ITextBuffer TextBuffer { get; }

        public void SetMarkers(IReadOnlyList<Marker> markers)
        {
            lockedBuffer.SetMarkers(markers.ToArray());
        }

        public LineSpan GetEditedArea() => throw new NotSupportedException();

        public void SetEditedArea(LineSpan editedArea) => throw new NotSupportedException();

        public int GetLineCount()
        {
            return lockedBuffer.GetLineCount();
        }

        public LineData GetLine(int line)
        {
            EolType eolType;
            string text = lockedBuffer.GetLine(line, out eolType);
            return new LineData(text, eolType);
        }
    }
}
