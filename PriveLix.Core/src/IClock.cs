/*
 * Abstraction for reading the current UTC time, implemented by Clock.
 */
using System;

namespace PriveLix.Core
{
    public interface IClock
    {
        DateTime GetUtcTime();
    }
}
