using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace PriveLix.Utils
{
    /// <summary>
    /// The Windows Installer calls of VersionRetriever (msi.dll). Under Mono on Linux there is no msi.dll: there they
    /// read the product registrations where Windows Installer keeps them in the registry (HKLM, packed GUIDs).
    /// </summary>
    public static partial class Win32
    {
        private const int ERROR_MORE_DATA = 234;
        private const int ERROR_NO_MORE_ITEMS = 259;
        private const int ERROR_UNKNOWN_PRODUCT = 1605;
        private const int ERROR_UNKNOWN_PROPERTY = 1608;

        private const string UpgradeCodesKey = @"SOFTWARE\Classes\Installer\UpgradeCodes\";
        private const string ProductsKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\";

        [DllImport("msi.dll", CharSet = CharSet.Unicode, EntryPoint = "MsiEnumRelatedProductsW")]
        private static extern int MsiEnumRelatedProductsNative(string lpUpgradeCode, int dwReserved, int iProductIndex, StringBuilder lpProductBuf);

        [DllImport("msi.dll", CharSet = CharSet.Unicode, EntryPoint = "MsiGetProductInfoW")]
        private static extern int MsiGetProductInfoNative(string szProduct, string szProperty, StringBuilder lpValueBuf, ref int pcchValueBuf);

        public static int MsiEnumRelatedProducts(string upgradeCode, int reserved, int productIndex, StringBuilder productBuf)
        {
            if (IsWindows)
                return MsiEnumRelatedProductsNative(upgradeCode, reserved, productIndex, productBuf);

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(UpgradeCodesKey + PackGuid(upgradeCode)))
            {
                string[] products = key == null ? new string[0] : key.GetValueNames();
                if (productIndex >= products.Length)
                    return ERROR_NO_MORE_ITEMS;
                productBuf.Length = 0;
                productBuf.Append(UnpackGuid(products[productIndex]));
                return ERROR_SUCCESS;
            }
        }

        public static int MsiGetProductInfo(string product, string property, StringBuilder valueBuf, ref int valueBufLength)
        {
            if (IsWindows)
                return MsiGetProductInfoNative(product, property, valueBuf, ref valueBufLength);

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductsKey + PackGuid(product) + @"\InstallProperties"))
            {
                if (key == null)
                    return ERROR_UNKNOWN_PRODUCT;
                // The VersionString property is kept as DisplayVersion.
                object value = key.GetValue(property == "VersionString" ? "DisplayVersion" : property);
                if (value == null)
                    return ERROR_UNKNOWN_PROPERTY;
                string text = value.ToString();
                bool fits = text.Length < valueBufLength;
                valueBufLength = text.Length;
                if (!fits)
                    return ERROR_MORE_DATA;
                valueBuf.Length = 0;
                valueBuf.Append(text);
                return ERROR_SUCCESS;
            }
        }

        // {3E07F1EB-9543-437C-9DE2-58FFCADD39A9} <-> BE1F70E33459C734D92E85FFACDD939A: each group, and each byte of
        // the last two groups, in reverse order. The change is its own inverse.
        private static string PackGuid(string guid)
        {
            string hex = guid.Trim('{', '}').Replace("-", "").ToUpperInvariant();
            StringBuilder packed = new StringBuilder(32);
            int position = 0;
            foreach (int length in new[] { 8, 4, 4, 2, 2, 2, 2, 2, 2, 2, 2 })
            {
                char[] part = hex.Substring(position, length).ToCharArray();
                Array.Reverse(part);
                packed.Append(part);
                position += length;
            }
            return packed.ToString();
        }

        private static string UnpackGuid(string packed)
        {
            string hex = PackGuid(packed);
            return "{" + hex.Substring(0, 8) + "-" + hex.Substring(8, 4) + "-" + hex.Substring(12, 4) + "-" + hex.Substring(16, 4) + "-" + hex.Substring(20) + "}";
        }
    }
}
