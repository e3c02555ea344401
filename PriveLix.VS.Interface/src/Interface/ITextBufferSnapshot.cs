/*
 * One version of a text buffer's content: its lines, and the quick-diff markers and edited area
 * set for that version.
 */
namespace PriveLix.VS.Interface {
  using System.Collections.Generic;

  public interface ITextBufferSnapshot {
    int Version { get; }
    ITextBuffer TextBuffer { get; }

    void SetMarkers(IReadOnlyList<Marker> markers);
    LineSpan GetEditedArea();
    void SetEditedArea(LineSpan editedArea);

    int GetLineCount();
    LineData GetLine(int line);
  }
}
