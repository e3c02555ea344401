/*
 * Reads and writes TortoiseSVN settings in the Windows registry through RegistryX: history under
 * HKEY_CURRENT_USER and install paths under HKEY_LOCAL_MACHINE. Each access passes
 * VersionRetriever.Is64App() as the final argument, so every read or write also enumerates
 * installed Windows Installer products.
 */
using System.IO;
using RegistryUtils;


namespace PriveLix.TSVN
{
    public class TortoiseSVNRegistry : ITortoiseSVNRegistry
    {
        /// <summary>
        /// Each repository gets its own subkey: Path.Combine adds a backslash and the uuid, and
        /// values are named url0, url1, and so on.
        /// </summary>
        private const string RegUrlHistory = @"SOFTWARE\TortoiseSVN\History\repoURLS";
        // TortoiseSVN's commit dialog keeps its recent log messages per repository, as logmsgs0, logmsgs1, ...
        private const string RegCommitHistory = @"SOFTWARE\TortoiseSVN\History\commit";

        public string GetUrlHistoryItem(string uuid, int index)
        {
            return GetCurrentUserValue(Path.Combine(RegUrlHistory, uuid), BuildUrlHistoryKey(index));
        }

        public void SetUrlHistoryItem(string uuid, int index, string item)
        {
            SetCurrentUserValue(Path.Combine(RegUrlHistory, uuid), BuildUrlHistoryKey(index), item);
        }

        public string GetTortoiseProcPath()
        {
            // The client treats a null result as a corrupted installation.
            return GetMachineLMValue(@"SOFTWARE\TortoiseSVN", "ProcPath");
        }

        public string GetTortoiseMergePath()
        {
            return GetMachineLMValue(@"SOFTWARE\TortoiseSVN", "TMergePath");
        }

        /// <summary>TortoiseSVN's "Spellchecker" setting: 0 (or unset) spell-checks every log message, 1 only for projects with tsvn:projectlanguage.</summary>
        public string GetSpellChecker()
        {
            return GetCurrentUserValue(@"SOFTWARE\TortoiseSVN", "Spellchecker");
        }

        public string GetLogMessageHistoryItem(string uuid, int index)
        {
            // The uuid is appended directly with no separator, so the key is ...\History\commit
            // immediately followed by the uuid.
            return GetCurrentUserValue(RegCommitHistory + uuid, "logmsgs" + index.ToString());
        }

        private string GetMachineLMValue(string path, string name)
        {
            return RegistryX.ReadRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, path, name, VersionRetriever.Is64App());
        }

        private string GetCurrentUserValue(string path, string name)
        {
            return RegistryX.ReadRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, path, name, VersionRetriever.Is64App());
        }

        private void SetCurrentUserValue(string path, string name, string value)
        {
            RegistryX.WriteRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, path, name, value, VersionRetriever.Is64App());
        }

        private static string BuildUrlHistoryKey(int index)
        {
            return "url" + index.ToString();
        }
    }
}
