/*
 * Supplies the current UTC time from the system clock through IClock.
 */
using System;

namespace PriveLix.Core
{
    public class Clock : IClock
    {
        public DateTime GetUtcTime()
        {
            return DateTime.UtcNow;
        }
    }
}
