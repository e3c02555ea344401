/*
 * Two handler signatures: one receives a changed line range in a text buffer, the other receives
 * only the buffer.
 */
namespace PriveLix.VS.Interface
{
    public delegate void BufferChangedEventHandler( ITextBuffer textBuffer, int startLine, int stopLine );
    public delegate void BufferEventHandler( ITextBuffer textBuffer );
}
