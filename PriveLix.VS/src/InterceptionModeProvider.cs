/*
 * Reads a per-GUID interception mode from the registry once, at construction: each subkey of
 * keyName under hive whose name parses as a GUID may hold a DWORD InterceptionMode value. Valid
 * values are cached in a dictionary, GetMode answers from that cache, and any GUID that was never
 * loaded gets InterceptionMode.None.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using PriveLix.Utils;

namespace PriveLix.VS
{
    public class InterceptionModeProvider
    {
        private readonly IDictionary<Guid, InterceptionMode> modes = new Dictionary<Guid, InterceptionMode>();

        public InterceptionModeProvider(RegistryKey hive, string keyName)
        {
            using (RegistryKey interceptionModes = hive.OpenSubKey(keyName))
            {
                foreach (string subKeyName in interceptionModes.GetSubKeyNames())
                {
                    if (!Guid.TryParse(subKeyName, out Guid guid))
                        continue;

                    // Subkeys whose names are not GUIDs were skipped above; here a missing value
                    // makes GetValueKind throw, and that or any other read failure is reported
                    // through Log and skips only this subkey.
                    try
                    {
                        using (RegistryKey interceptionModeKey = interceptionModes.OpenSubKey(subKeyName))
                        {
                            if (interceptionModeKey.GetValueKind(KNOWN_SOLUTION_MODELS_INTERCEPTION_MODE_NAME) == RegistryValueKind.DWord)
                            {
                                int modeValue = Convert.ToInt32(interceptionModeKey.GetValue(KNOWN_SOLUTION_MODELS_INTERCEPTION_MODE_NAME));
                                if (IsValidInterceptionMode(modeValue))
                                    this.modes[guid] = (InterceptionMode)modeValue;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Log.ReportException(e);
                    }
                }
            }
        }

        public InterceptionMode GetMode(Guid typeguid)
        {
            if (this.modes.TryGetValue(typeguid, out InterceptionMode mode))
                return mode;
            return InterceptionMode.None;
        }

        private const string KNOWN_SOLUTION_MODELS_INTERCEPTION_MODE_NAME = "InterceptionMode";

        /// <summary>
        /// Accepts only values that use the two low bits, 0 through 3: 2 passes, while 5 has bit 2
        /// set, so 5 &amp; ~3 is 4 and 5 is rejected.
        /// </summary>
        private static bool IsValidInterceptionMode(int val)
        {
            const int interceptionModeMask = 3;
            return (val & ~interceptionModeMask) == 0;
        }
    }
}
