/*
 * Declares a source that returns a buffer's lines as LineData through a locked buffer.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public interface IBufferContentProvider
    {
        LineData[] GetBufferContent(ILockedTextBuffer lockedTextBuffer);
    }
}
