/*
 * Event data for a text buffer change: the buffer, the snapshot the change was taken from, and the
 * affected range from StartLine to StopLine. All four values are fixed at construction.
 */
namespace PriveLix.VS.Interface {
  using System;

  public sealed class BufferChangedEventArgs : EventArgs {
    public ITextBuffer TextBuffer { get; }

    public ITextBufferSnapshot TextBufferSnapshot { get; }
    public int StartLine { get; }
    public int StopLine { get; }

    public BufferChangedEventArgs(ITextBuffer textBuffer, ITextBufferSnapshot textBufferSnapshot, int startLine, int stopLine) {
      TextBuffer = textBuffer;
      TextBufferSnapshot = textBufferSnapshot;
      StartLine = startLine;
      StopLine = stopLine;
    }
  }
}
