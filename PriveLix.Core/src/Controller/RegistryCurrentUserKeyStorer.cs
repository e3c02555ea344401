/*
 * Stores the license key as a string value under a subkey of BaseRegistryKey, HKEY_CURRENT_USER
 * unless reassigned; the parameterless constructor uses the add-in's own subkey and a License
 * value. Both methods turn any exception into a result instead of throwing.
 */
using System;
using Microsoft.Win32;

namespace Controller
{
    public class RegistryCurrentUserKeyStorer: ILicenseStorer
    {
        private string subKey, keyName;
        
        public RegistryCurrentUserKeyStorer(string subKey, string keyName)
        {
            this.subKey = subKey;
            this.keyName = keyName;
        }

        public RegistryCurrentUserKeyStorer()
            : this(@"Software\PriveLix\PriveLix", "License")
        {
        }

        public bool SaveKey(string key)
        {
            // Opens the subkey writable and creates it when missing; any failure, such as denied
            // access, returns false.
            try
            {
                // Use the subtree HKEY_CURRENT_USER
                RegistryKey subtree = BaseRegistryKey;
    
                // Attempt to open the key
                RegistryKey sk = subtree.OpenSubKey(subKey, true);
    
                // If the key does not exist create it
                if(sk == null) sk = subtree.CreateSubKey(subKey);
    
                // Save key
                sk.SetValue(keyName, key);
                
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }
        
        public string LoadKey()
        {
            try
            {
                // Use the subtree HKEY_CURRENT_USER
                RegistryKey subtree = BaseRegistryKey;
    
                // Attempt to open the key
                RegistryKey sk = subtree.OpenSubKey(subKey, true);
    
                // A missing subkey leaves sk null and the resulting NullReferenceException returns
                // empty; a missing value yields the default empty string, and a non-string value
                // fails the cast, also returning empty.
                return (string)sk.GetValue(keyName, "");
            }
            catch(Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Static and assignable, so changing it redirects every instance.
        /// </summary>
        public static Microsoft.Win32.RegistryKey BaseRegistryKey = Registry.CurrentUser;
    }
}
