/*
 * Create always returns null; a using statement accepts null, so callers need no null check.
 */
using System;

namespace PriveLix.Utils
{
    public static class PerfTrace
    {
        public static IDisposable Create(String action)
        {
            return null;
        }
    }
}
