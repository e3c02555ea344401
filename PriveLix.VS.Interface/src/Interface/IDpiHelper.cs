/*
 * Enters a DPI awareness mode until the returned object is disposed.
 */
using System;

namespace PriveLix.VS.Interface
{
    public interface IDpiHelper
    {
        IDisposable EnterDpiScope(DpiAwarenessMode awarenessMode);
    }
}
