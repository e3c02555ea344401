/*
 * Maps the extension's DpiAwarenessMode values onto Visual Studio's DpiAwarenessContext values and
 * enters a DPI scope with the chosen context.
 */
using System;
using Microsoft.VisualStudio.Utilities;
using PriveLix.VS.Interface;


namespace PriveLix.VS
{
    public class DpiHelper : IDpiHelper
    {
        public IDisposable EnterDpiScope(DpiAwarenessMode awarenessMode)
        {
            DpiAwarenessContext context;
            switch (awarenessMode)
            {
                case DpiAwarenessMode.Unaware:
                    context = DpiAwarenessContext.Unaware;
                    break;
                case DpiAwarenessMode.System:
                    context = DpiAwarenessContext.SystemAware;
                    break;
                case DpiAwarenessMode.PerMonitor:
                    context = DpiAwarenessContext.PerMonitorAware;
                    break;
                case DpiAwarenessMode.PerMonitorV2:
                    context = DpiAwarenessContext.PerMonitorAwareV2;
                    break;
                // Any value outside the four named modes falls back to Unaware instead of
                // throwing.
                default:
                    context = DpiAwarenessContext.Unaware;
                    break;
            }

            // The caller owns the returned IDisposable, and disposing it ends the scope.
            return DpiAwareness.EnterDpiScope(context);
        }
    }
}
