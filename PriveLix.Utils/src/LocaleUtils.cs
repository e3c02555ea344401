/*
 * Converts a Windows LCID to a locale name, returning false and a null name when the call reports
 * zero characters.
 */
namespace PriveLix.Utils
{
    using System.Text;

    public static class LocaleUtils
    {
        /// <summary>
        /// The Windows limit for a locale name, with the terminator included.
        /// </summary>
        private const int LOCALE_NAME_MAX_LENGTH = 85;

        public static bool TryGetLocaleNameFromLCID(int lcid, out string localeName)
        {
            var sb = new StringBuilder(LOCALE_NAME_MAX_LENGTH);
            var result = Win32.LCIDToLocaleName((uint)lcid, sb, sb.Capacity, 0);
            if (result == 0)
            {
                localeName = null;
                return false;
            }

            localeName = sb.ToString();
            return true;
        }
    }
}
