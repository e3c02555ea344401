/*
 * Reads and writes TortoiseSVN registry values: numbered URL history entries under a
 * per-repository uuid subkey in the current-user hive, and the ProcPath and TMergePath values in
 * the local-machine hive. Every call also passes VersionRetriever.Is64App() to RegistryX.
 */
using Microsoft.Win32;
using RegistryUtils;
using System.IO;

namespace PriveLix.TSVN
{
  internal class TortiseSVNRegistry
  {
        const string RegUrlHistory = @"SOFTWARE\TortoiseSVN\History\repoURLS";
        public static string GetUrlHistoryItem(string uuid, int index)
        {
            // Path.Combine joins RegUrlHistory and uuid with a backslash, so the key read is
            // SOFTWARE\TortoiseSVN\History\repoURLS\<uuid>.
            return RegistryX.ReadRegistryValue(
              RegistryHive.CurrentUser,
              Path.Combine(RegUrlHistory, uuid),
              BuildUrlHistoryKey(index),
              VersionRetriever.Is64App());
        }

        public static void SetUrlHistoryItem(string uuid, int index, string item)
        {
           // Builds the same key and value name as GetUrlHistoryItem, so equal uuid and index
           // address the same entry.
           RegistryX.WriteRegistryValue(
              RegistryHive.CurrentUser,
              Path.Combine(RegUrlHistory, uuid),
              BuildUrlHistoryKey(index),
              item,
              VersionRetriever.Is64App());
        }

        private static string BuildUrlHistoryKey(int index)
        {
          // Index 3 gives the value name url3, and since nothing checks the range, -1 gives url-1.
          return string.Format("url{0}", index.ToString());
        }

    public static string GetTortoiseProcPath()
    {
        string regPath = @"SOFTWARE\TortoiseSVN";
        string tpath = RegistryX.ReadRegistryValue(RegistryHive.LocalMachine, regPath, "ProcPath", VersionRetriever.Is64App());
        return tpath;
    }

    public static string GetTortoiseMergePath()
    {
        string regPath = @"SOFTWARE\TortoiseSVN";
        string tpath = RegistryX.ReadRegistryValue(RegistryHive.LocalMachine, regPath, "TMergePath", VersionRetriever.Is64App());
        return tpath;
    }
  }
}
