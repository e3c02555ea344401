/*
 * Declares the handler type for WpfTextBuffer's update events, which pass the buffer that raised
 * them.
 */
namespace PriveLix.VS10
{
    public delegate void WpfTextBufferUpdatedHandler(WpfTextBuffer buffer);
}
