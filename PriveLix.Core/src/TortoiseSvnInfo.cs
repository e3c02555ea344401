using System;
using PriveLix.Subversion;

namespace PriveLix.Core
{
    /// <summary>
    /// The TortoiseSVN versions PriveLix works with: the oldest supported one (as PriveLix.TSVN's
    /// MinimalVersion) and the oldest one that reads a given working-copy format.
    /// </summary>
    public static class TortoiseSvnInfo
    {
        public static readonly Version MinimumSupportedVersion = new Version(1, 8);

        public static Version GetMinimumVersionForWCFormat(WcFormat format)
        {
            switch (format)
            {
                case WcFormat.Format31:
                    return new Version(1, 8);
                case WcFormat.Format32:
                    return new Version(1, 15);
                default:
                    throw new ArgumentOutOfRangeException(nameof(format));
            }
        }
    }
}
