/*
 * Adds TimeProvider helpers, including a WaitAny whose timeout follows the provider's timers.
 */
using System;
using System.Threading;

namespace PriveLix.Utils
{
    using Timeout = System.Threading.Timeout;

    public static class TimeProviderExtensions
    {
        public static DateTime GetDateTimeUtcNow(this TimeProvider timeProvider)
        {
            return timeProvider.GetUtcNow().UtcDateTime;
        }

        public static int WaitAny(this TimeProvider timeProvider, WaitHandle[] waitHandles, int millisecondsTimeout, bool exitContext = true)
        {
            // The system clock, an infinite wait and a zero-length poll need no provider timer.
            if (ReferenceEquals(timeProvider, TimeProvider.System) || millisecondsTimeout == Timeout.Infinite || millisecondsTimeout == 0)
                return WaitHandle.WaitAny(waitHandles, millisecondsTimeout, exitContext);

            using (var timeNotExpired = new ManualResetEvent(false))
            using (timeProvider.CreateTimer(TimerFired, timeNotExpired, TimeSpan.FromMilliseconds(millisecondsTimeout), Timeout.InfiniteTimeSpan))
            {
                // The event goes last, after the caller's handles. WaitAny reports the lowest
                // signalled index, so a caller's handle wins a tie. The extra event also uses one
                // of WaitAny's 64 slots.
                var waitHandlesEx = new WaitHandle[waitHandles.Length + 1];
                waitHandles.CopyTo(waitHandlesEx, 0);
                waitHandlesEx[waitHandles.Length] = timeNotExpired;

                // The real timeout still applies, so the wait ends at whichever expires first,
                // provider time or wall time; both are reported as WaitTimeout.
                var index = WaitHandle.WaitAny(waitHandlesEx, millisecondsTimeout, exitContext);
                if (index == waitHandles.Length)
                    return WaitHandle.WaitTimeout;

                return index;
            }

            static void TimerFired(Object state)
            {
                var timeNotExpired = (ManualResetEvent)state;
                timeNotExpired.Set();
            }
        }
    }
}
