/*
 * Holds version 1.8, returned by GetMinimalVersion and used as the 64-bit threshold in Is64App.
 */
using System;

namespace PriveLix.TSVN
{
    class MinimalVersion
    {
        public static Version Value = new Version(1, 8);
    }
}
