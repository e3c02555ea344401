/*
 * Finds installed TortoiseSVN versions by asking Windows Installer for the products related to the
 * 32-bit and 64-bit upgrade codes, keeping the highest VersionString of each.
 * GetNewestVersionAllPlatforms picks the higher of the two, and Is64App reports whether a 64-bit
 * install meets MinimalVersion. Nothing is cached, so each call queries Windows Installer again.
 */
using System;
using Microsoft.Win32;
using PriveLix.Utils;

namespace PriveLix.TSVN
{
    class VersionRetriever
    {
        private enum Platform
        {
            x32 = 0,
            x64 = 1
        }

        private const string TSVN_32_UPGRADE_ID = "{3E07F1EB-9543-437C-9DE2-58FFCADD39A9}";
        private const string TSVN_64_UPGRADE_ID = "{6113DD64-FD87-491a-9D05-0D1749DF7E18}";

        private const string INSTALLPROPERTY_VERSIONSTRING = "VersionString";

        /// <summary>
        /// Returns null only when neither platform has a version. A tie returns the 32-bit value,
        /// which is equal anyway. Example: 64-bit 1.9 and 32-bit 1.10 give 1.10, because Version
        /// compares components numerically.
        /// </summary>
        public static Version GetNewestVersionAllPlatforms()
        {
            Version version64 = GetNewestVersion(Platform.x64);
            Version version32 = GetNewestVersion(Platform.x32);

            if (version64 == null)
                return version32;

            if (version32 == null)
                return version64;

            if (version64 > version32)
                return version64;

            return version32;
        }

        /// <summary>
        /// True only for a 64-bit install at 1.8 or later; a 64-bit 1.7 alongside a 32-bit 1.9
        /// still gives false.
        /// </summary>
        public static bool Is64App()
        {
            Version version64 = GetNewestVersion(Platform.x64);

            if (version64 == null)
                return false;

            return version64 >= MinimalVersion.Value;
        }

        private static Version GetNewestVersion(Platform platform)
        {
            if (platform == Platform.x64)
                return GetMaxProductVersion(TSVN_64_UPGRADE_ID);
            return GetMaxProductVersion(TSVN_32_UPGRADE_ID);
        }

        private static Version GetMaxProductVersion(string upgradeCode)
        {
            Version maxVersion = null;
            
            // 128 characters leave room for the 38-character product-code GUID and its terminator
            // that MsiEnumRelatedProducts writes.
            System.Text.StringBuilder productCode = new System.Text.StringBuilder(128);

            // The index i advances until the call returns non-zero, which ends the loop when no
            // related products remain or on any error.
            for (int i = 0; Win32.MsiEnumRelatedProducts(upgradeCode, 0, i, productCode) == 0; i++)
            {

                // Products without a readable version string come back as null and are skipped.
                Version version = GetProductVersion(productCode.ToString());

                if (version != null 
                    && (maxVersion == null || version > maxVersion))
                {
                    maxVersion = version;
                }
            }

            return maxVersion;
        }

        private static Version GetProductVersion(string productCode)
        {
            string version;

            bool result = GetProductInfo(productCode, INSTALLPROPERTY_VERSIONSTRING, out version);

            // new Version throws if the stored string is not a valid version of two to four
            // numeric parts.
            if (result)
                return new Version(version);

            return null;
        }

        private static bool GetProductInfo(string productCode, string propName, out string info)
        {
            int productCodeLength = 1024;
            System.Text.StringBuilder productCodeBuffer = new System.Text.StringBuilder(productCodeLength);

            // The length is passed by reference and the API may update it. Only ERROR_SUCCESS
            // counts as found; anything else, such as a value longer than the buffer, yields false
            // and an empty string.
            int result = Win32.MsiGetProductInfo(productCode, propName, productCodeBuffer, ref productCodeLength);

            if (result == Win32.ERROR_SUCCESS)
            {
                info = productCodeBuffer.ToString();
                return true;
            }
            
            info = string.Empty;
            return false;
        }
    }
}
