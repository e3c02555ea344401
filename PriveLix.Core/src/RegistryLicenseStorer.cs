/*
 * Keeps license keys as string values under a registry key of the given root (HKCU or HKLM); each
 * licensing milestone has its own value, "License<milestone>", so keys of another licensing scheme
 * are not read. A missing key or value loads as null.
 */
using Microsoft.Win32;

namespace PriveLix.Core
{
    public class RegistryLicenseStorer : ILicenseStorer
    {
        private readonly RegistryKey root;
        private readonly string subKey;

        public RegistryLicenseStorer(RegistryKey root, string subKey)
        {
            this.root = root;
            this.subKey = subKey;
        }

        public string LoadKey(int licensingMilestone)
        {
            try
            {
                using (RegistryKey key = root.OpenSubKey(subKey, false))
                {
                    return key == null ? null : key.GetValue(GetValueName(licensingMilestone)) as string;
                }
            }
            catch (System.Exception e)
            {
                PriveLix.Utils.Log.ReportException(e);
                return null;
            }
        }

        public void SaveKey(string key, int licensingMilestone)
        {
            using (RegistryKey regKey = root.CreateSubKey(subKey))
            {
                regKey.SetValue(GetValueName(licensingMilestone), key);
            }
        }

        private static string GetValueName(int licensingMilestone)
        {
            return "License" + licensingMilestone;
        }
    }
}
