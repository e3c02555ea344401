/*
 * Gives access to TortoiseSVN registry values: per-repository URL and log-message history, the
 * TortoiseProc and TortoiseMerge paths, and the spell-check setting.
 */
namespace PriveLix.TSVN
{
    public interface ITortoiseSVNRegistry
    {
        string GetUrlHistoryItem(string uuid, int index);
        void SetUrlHistoryItem(string uuid, int index, string item);

        string GetTortoiseProcPath();
        string GetTortoiseMergePath();

        string GetSpellChecker();
        string GetLogMessageHistoryItem(string uuid, int index);
    }
}
