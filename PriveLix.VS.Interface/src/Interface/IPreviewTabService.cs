/*
 * Gives a previewing context as an IDisposable, so a caller can scope it with a using block.
 */
using System;

namespace PriveLix.VS.Interface
{
    public interface IPreviewTabService
    {
        IDisposable SetPreviewingContext();
    }
}
