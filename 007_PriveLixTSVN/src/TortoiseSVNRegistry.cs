using System.IO;
using RegistryUtils;


namespace PriveLix.TSVN
{
    public class TortoiseSVNRegistry : ITortoiseSVNRegistry
    {
        private const string RegUrlHistory = @"SOFTWARE\TortoiseSVN\History\repoURLS";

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
            return GetMachineLMValue(@"SOFTWARE\TortoiseSVN", "ProcPath");
        }

        public string GetTortoiseMergePath()
        {
            return GetMachineLMValue(@"SOFTWARE\TortoiseSVN", "TMergePath");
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
