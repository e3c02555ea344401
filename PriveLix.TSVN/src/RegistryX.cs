/*
 * Reads and writes string registry values under a hive, opening the 32- or 64-bit view by flag, so
 * either view is reached whatever the process's own bitness. Each call opens and disposes its own
 * keys. A read gives null when the key or value is missing, and a write creates the key path if
 * needed.
 */
using Microsoft.Win32;

namespace RegistryUtils
{
    public static class RegistryX
    {
        public static string ReadRegistryValue(RegistryHive hive, string keyPath, string valueName, bool is64)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, GetView(is64)))
            using (RegistryKey key = baseKey.OpenSubKey(keyPath))
            {
                if (key == null)
                    return null;
                object value = key.GetValue(valueName);
                // Non-string values, such as DWORDs, come back as their ToString text.
                return value == null ? null : value.ToString();
            }
        }

        public static void WriteRegistryValue(RegistryHive hive, string keyPath, string valueName, string value, bool is64)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, GetView(is64)))
            using (RegistryKey key = baseKey.CreateSubKey(keyPath))
            {
                key.SetValue(valueName, value);
            }
        }

        private static RegistryView GetView(bool is64)
        {
            return is64 ? RegistryView.Registry64 : RegistryView.Registry32;
        }
    }
}
