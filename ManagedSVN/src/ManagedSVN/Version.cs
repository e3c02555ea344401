/*
 * Plain struct of version fields; nothing keeps VersionString matched to the numeric parts.
 */
using System;

namespace ManagedSVN
{
    public struct Version
    {
        public int Major;
        public int Minor;
        public int Patch;
        public string Tag;
        public string VersionString;
    }
}
