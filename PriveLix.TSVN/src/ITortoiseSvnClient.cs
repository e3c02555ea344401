/*
 * Lists the TortoiseSVN operations the client offers. Each command method returns an executor
 * built for that command; the shown implementation only builds the command line and leaves
 * starting it to the caller. The rest query installed versions, per-repository URL and log-message
 * history, and the spell-check mode.
 */
namespace PriveLix.TSVN
{
    public interface ITortoiseSvnClient
    {
        ITortoiseExecutor ShowSettings();

        ITortoiseExecutor Add(string[] path);

        ITortoiseExecutor Diff(string path);

        ITortoiseExecutor LogSync(string path);

        ITortoiseExecutor Update(string[] path);

        ITortoiseExecutor Properties(string[] path);

        ITortoiseExecutor CommitSync(string[] path);

        ITortoiseExecutor RepoStatusSync(string[] path);

        ITortoiseExecutor RepoBrowser();

        ITortoiseExecutor RepoBrowserPath(string path);

        ITortoiseExecutor RepoBrowserURL(string url);

        ITortoiseExecutor LockSync(string[] path);

        ITortoiseExecutor UnLockSync(string[] path);

        ITortoiseExecutor CreatePatchSync(string[] path);

        ITortoiseExecutor CleanupSync(string path);

        ITortoiseExecutor ConflictEditorSync(string path);

        ITortoiseExecutor ResolveSync(string[] path);

        ITortoiseExecutor MergeSync(string path);

        ITortoiseExecutor ApplyPatchSync(string path);

        ITortoiseExecutor RevertSync(string[] path);

        ITortoiseExecutor UpdateToRevisionSync(string[] path);

        /// <summary>
        /// In the shown implementation a negative line leaves out /line, and 0 is dropped as well,
        /// so only lines of 1 or more are passed on.
        /// </summary>
        ITortoiseExecutor BlameSync(string path, int line);

        ITortoiseExecutor BlameSync(string path);

        ITortoiseExecutor Branch(string path);

        ITortoiseExecutor Switch(string path);

        ITortoiseExecutor ShowLocks(string[] path);

        ITortoiseExecutor Checkout(string path);

        System.Version GetMinimalVersion();

        System.Version GetNewestVersion();

        string[] GetRepoURLHistory(string uuid);

        /// <summary>
        /// Puts url first and moves the existing entries down, dropping an earlier copy of the same
        /// url.
        /// </summary>
        void AddUrlToRepoHistory(string uuid, string url);

        TortoiseSvnSpellCheckMode GetSpellCheckMode();

        string[] GetRecentLogMessages(string uuid);
    }
}
