/*
 * Turns TortoiseSVN operations into TortoiseProc or TortoiseMerge command lines, hands them to the
 * executor factory, and reads or updates TortoiseSVN's stored history through the registry
 * wrapper. Each public command builds its argument text with the Add* helpers, whose non-empty
 * outputs end in a space so they can be concatenated. PrepareTortoiseProc then puts /command first
 * and appends /closeonend and /hwnd before looking up the TortoiseProc path. Path lists are
 * case-corrected, and when there is more than one path they are written to a temporary file whose
 * name is passed instead. Nothing is started here; callers start the returned executor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PriveLix.Utils;
using System.Windows.Forms;
using Path=System.IO.Path;

namespace PriveLix.TSVN
{
    public class TortoiseSVNClient : ITortoiseSvnClient
    {
        /// <summary>
        /// Used as the default for the closeonend, line and revision arguments. Because
        /// AddIntParameter drops values of 0 or less, -1 produces no text for any of them.
        /// </summary>
        private const int closeonend = -1;

        private IExecutorFactory execFactory;
        /// <summary>
        /// Its Handle is sent as /hwnd on every TortoiseProc call.
        /// </summary>
        private IWin32Window mainWnd;
        private ITortoiseSVNRegistry tsvnRegistry;

        public TortoiseSVNClient(ITortoiseSVNRegistry tsvnRegistry, IExecutorFactory execFactory, IWin32Window mainWnd)
        {
            this.execFactory = execFactory;
            this.mainWnd = mainWnd;
            this.tsvnRegistry = tsvnRegistry;
        }

        /// <summary>
        /// An empty name gets no "/" prefix.
        /// </summary>
        private string AddParamName(string parameter)
        {
            if (parameter == "") return ""; 
            return "/" + parameter;
        }
        /// <summary>
        /// Formats ":value" plus a trailing separator space. With quotes set, it wraps the value in
        /// double quotes unless the value already starts and ends with one; for example, C:\a b
        /// becomes :"C:\a b" followed by a space. An empty value yields nothing.
        /// </summary>
        private string AddStringValue(string value, bool quotes)
        {
            if (value == "") return "";
            bool isQuoted = (value.StartsWith("\"")) && (value.EndsWith("\""));
            string q = ((quotes) && (!isQuoted)) ? "\"" : "";
            return  ":" + q + value + q + " ";
        }

        /// <summary>
        /// Example: ("command", "log") gives "/command:log ". An empty value drops the whole
        /// parameter, name included.
        /// </summary>
        private string AddStringParameter(string parameter, string value)
        {
            if (value == "") return "";
            return AddParamName(parameter) + AddStringValue(value, false);
        }
        /// <summary>
        /// Same as above, but the caller can ask for quoting; paths, URLs and log messages use it.
        /// </summary>
        private string AddStringParameter(string parameter, string value, bool quotes)
        {
            if (value == "") return "";
            return AddParamName(parameter) + AddStringValue(value, quotes);
        }

        /// <summary>
        /// Values of 0 or less, including closeonend and a zero window handle, produce nothing. For
        /// example, ("line", 42) gives "/line:42 ".
        /// </summary>
        private string AddIntParameter(string parameter, long value)
        {
            if (value <= 0) return "";
            return AddParamName(parameter) + AddStringValue(value.ToString(), false);
        }

        /// <summary>
        /// Flags carry no value: true gives "/name ", false gives nothing.
        /// </summary>
        private string AddBoolParameter(string parameter, bool value)
        {
            if (value == false) return "";
            return AddParamName(parameter) + " ";
        }

        /// <summary>
        /// Writes each path followed by "\n" to a new temporary file as UTF-16 little-endian
        /// without a byte-order mark, and returns the file name. The using blocks close the writer
        /// before returning, so the file is complete when TortoiseProc reads it. An empty list
        /// yields an empty file.
        /// </summary>
        private string WritePathList(string[] pathList)
        {
            string filename = Path.GetTempFileName();
            using (FileStream output = new FileStream(filename, FileMode.Create))
            using (TextWriter writer = new StreamWriter(output, new UnicodeEncoding(false, false)))
            foreach(string path in pathList)
            {
                writer.Write(path);
                writer.Write("\n");
            }
            return filename;
        }

        /// <summary>
        /// Runs each path through FileNameCaseResolver.CorrectPath, keeping order and count. A null
        /// list throws on Length.
        /// </summary>
        private string[] NormalizePathList(string[] pathList)
        {
            List<string> result = new List<string>(pathList.Length);
            foreach (string path in pathList)
                result.Add(FileNameCaseResolver.CorrectPath(path));
            return result.ToArray();
        }

        /// <summary>
        /// A single path goes inline as /path:"..." plus /notempfile. Otherwise the list goes to a
        /// temporary file, passed as /pathfile when the newest installed TortoiseSVN is 1.5 or
        /// later, else as /path. If no version is found, GetNewestVersion returns null, the
        /// comparison is false, and /path is used. An empty list also takes the file route.
        /// </summary>
        private string AddPathList(string[] pathList)
        {
            pathList = NormalizePathList(pathList);
            if (pathList.Length == 1) // one target file
                return AddStringParameter("path", pathList[0], true) + AddBoolParameter("notempfile", true);

            System.Version version = GetNewestVersion();

            if (version >= new Version (1, 5))
                return AddStringParameter("pathfile", WritePathList(pathList), true);
            return AddStringParameter("path", WritePathList(pathList), true);
        }

        /// <summary>
        /// Wraps the path in a one-element list, so it is always passed inline with /notempfile.
        /// </summary>
        private string AddPath(string path)
        {
            return AddPathList(new string[] { path });
        }

        /// <summary>
        /// Argument order is /command, then the command's own arguments, then /closeonend and
        /// /hwnd. A null TortoiseProc path raises CorruptedTortoiseSvnException instead of creating
        /// an executor.
        /// </summary>
        private ITortoiseExecutor PrepareTortoiseProc(string command, string arguments)
        {
            string argument = AddStringParameter("command", command);
            argument += arguments;

            argument += AddIntParameter("closeonend", closeonend);
            // Example: handle 0x1A2B becomes "/hwnd:6699 ".
            argument += AddIntParameter("hwnd", (long)mainWnd.Handle);
            string path = tsvnRegistry.GetTortoiseProcPath();
            if (path == null)
                throw new CorruptedTortoiseSvnException();
            return execFactory.Create(path, argument);
        }

        /// <summary>
        /// TortoiseMerge gets only the given arguments: no /command, /closeonend or /hwnd.
        /// </summary>
        private ITortoiseExecutor PrepareTortoiseMerge(string arguments)
        {
            string path = tsvnRegistry.GetTortoiseMergePath();
            if (path == null)
                throw new CorruptedTortoiseSvnException();
            return execFactory.Create(path, arguments);
        }

        #region ITortoiseSvnClient Members

        public ITortoiseExecutor ShowSettings()
        {
            return PrepareTortoiseProc("settings", "");
        }

        public ITortoiseExecutor Add(string[] pathList)
        {
            return PrepareTortoiseProc("add", AddPathList(pathList));
        }

        public ITortoiseExecutor Diff(string path)
        {
            return PrepareTortoiseProc("diff", AddPath(path));
        }

        /// <summary>
        /// closeonend (-1) fails the line &gt;= 0 test, so no /line argument is added.
        /// </summary>
        public ITortoiseExecutor BlameSync(string path)
        {
            return BlameSync(path, closeonend);
        }

        public ITortoiseExecutor BlameSync(string path, int line)
        {
            string arguments = AddPath(path);
            if (line >= 0)
                arguments += AddIntParameter("line", line);

            return PrepareTortoiseProc("blame", arguments);
        }

        public ITortoiseExecutor Switch(string path)
        {
            return PrepareTortoiseProc("switch", AddPath(path));
        }

        /// <summary>
        /// Branching maps to TortoiseProc's copy command.
        /// </summary>
        public ITortoiseExecutor Branch(string path)
        {
            return PrepareTortoiseProc("copy", AddPath(path));
        }

        /// <summary>
        /// Both revisions default to -1, which AddIntParameter omits, and strict defaults to false.
        /// </summary>
        public ITortoiseExecutor LogSync(string path)
        {
            return LogSync(path, closeonend, closeonend, false);
        }

        public ITortoiseExecutor LogSync(string path, int revstart, int revend)
        {
            return LogSync(path, revstart, revend, false);
        }

        /// <summary>
        /// Example: (P, 100, 200, true) gives /path:"P" /notempfile /revstart:100 /revend:200
        /// /strict, where P is the case-corrected path. PrepareTortoiseProc then adds /command and
        /// /hwnd.
        /// </summary>
        public ITortoiseExecutor LogSync(string path, int revstart, int revend, bool strict)
        {
            string arguments = AddPath(path);

            arguments += AddIntParameter("revstart", revstart);
            arguments += AddIntParameter("revend", revend);
            arguments += AddBoolParameter("strict", strict);

            return PrepareTortoiseProc("log", arguments);
        }

        public ITortoiseExecutor RepoBrowser()
        {
            return PrepareTortoiseProc("repobrowser", "");
        }

        public ITortoiseExecutor RepoBrowserPath(string path)
        {
            return PrepareTortoiseProc("repobrowser", AddPath(path));
        }

        /// <summary>
        /// A URL skips case correction and the temporary file; it is always passed inline with
        /// /notempfile.
        /// </summary>
        public ITortoiseExecutor RepoBrowserURL(string url)
        {
            return PrepareTortoiseProc("repobrowser", AddStringParameter("path", url, true) + AddBoolParameter("notempfile", true));
        }

        public ITortoiseExecutor CommitSync(string[] pathList)
        {
            return CommitSync(pathList, "");
        }

        /// <summary>
        /// An empty logmsg adds nothing. Otherwise it is quoted unless it is already wrapped in
        /// quotes.
        /// </summary>
        public ITortoiseExecutor CommitSync(string[] pathList, string logmsg)
        {
            return PrepareTortoiseProc("commit", AddPathList(pathList) + AddStringParameter("logmsg", logmsg, true));
        }

        public ITortoiseExecutor RepoStatusSync(string[] paths)
        {
            return PrepareTortoiseProc("repostatus", AddPathList(paths));
        }

        /// <summary>
        /// Builds the same repostatus command line as RepoStatusSync.
        /// </summary>
        public ITortoiseExecutor ShowLocks(string[] path)
        {
            return PrepareTortoiseProc("repostatus", AddPathList(path));
        }

        public ITortoiseExecutor Checkout(string path)
        {
            return PrepareTortoiseProc("checkout", AddPath(path));
        }

        public ITortoiseExecutor LockSync(string[] pathList)
        {
            return PrepareTortoiseProc("lock", AddPathList(pathList));
        }

        public ITortoiseExecutor UnLockSync(string[] pathList)
        {
            return PrepareTortoiseProc("unlock", AddPathList(pathList));
        }

        public ITortoiseExecutor Properties(string[] pathList)
        {
            return PrepareTortoiseProc("properties", AddPathList(pathList));
        }

        public ITortoiseExecutor Update(string[] pathList)
        {
            return Update(pathList, false);
        }

        public ITortoiseExecutor UpdateToRevisionSync(string[] pathList)
        {
            return Update(pathList, true);
        }

        /// <summary>
        /// rev true appends the bare /rev flag; that is the only difference between Update and
        /// UpdateToRevisionSync.
        /// </summary>
        protected ITortoiseExecutor Update(string[] pathList, bool rev)
        {
            return PrepareTortoiseProc("update", AddPathList(pathList) + AddBoolParameter("rev", rev));
        }

        public ITortoiseExecutor CleanupSync(string path)
        {
            return PrepareTortoiseProc("cleanup", AddPath(path));
        }

        public ITortoiseExecutor ConflictEditorSync(string path)
        {
            return PrepareTortoiseProc("conflicteditor", AddPath(path));
        }

        public ITortoiseExecutor ResolveSync(string[] pathList)
        {
            return PrepareTortoiseProc("resolve", AddPathList(pathList));
        }

        public ITortoiseExecutor RevertSync(string[] pathList)
        {
            return PrepareTortoiseProc("revert", AddPathList(pathList));
        }

        public ITortoiseExecutor MergeSync(string path)
        {
            return PrepareTortoiseProc("merge", AddPath(path));
        }

        public ITortoiseExecutor CreatePatchSync(string[] pathList)
        {
            return PrepareTortoiseProc("createpatch", AddPathList(pathList));
        }

        /// <summary>
        /// Goes to TortoiseMerge, not TortoiseProc, with the patch file as a quoted /patchpath. The
        /// path is not case-corrected.
        /// </summary>
        public ITortoiseExecutor ApplyPatchSync(string path)
        {
            return PrepareTortoiseMerge(AddStringParameter("patchpath", path, true));
        }

        public System.Version GetMinimalVersion()
        {
            return MinimalVersion.Value;
        }

        /// <summary>
        /// Queries installed Windows Installer products on every call, and AddPathList calls it for
        /// each multi-path command.
        /// </summary>
        public System.Version GetNewestVersion()
        {
            return VersionRetriever.GetNewestVersionAllPlatforms();
        }

        /// <summary>
        /// Reads url0, url1, and so on until the first missing index, so a gap ends the list early.
        /// </summary>
        public string[] GetRepoURLHistory(string uuid)
        {
            List<string> urls = new List<string>();
            int i = 0; 
            string item = null;
            while((item = tsvnRegistry.GetUrlHistoryItem(uuid, i)) != null)
            {
                urls.Add(item);
                i ++;
            }
            return urls.ToArray();
        }

        /// <summary>
        /// Rewrites the history with url at index 0, followed by the previous entries in order,
        /// skipping exact case-sensitive matches of url. Example: [b, a, c] plus a gives [a, b, c],
        /// while [b, c] plus a gives [a, b, c], one entry longer. The list is read once before any
        /// write, so overwritten slots do not change what is copied.
        /// </summary>
        public void AddUrlToRepoHistory(string uuid, string url)
        {
            string[] urls = GetRepoURLHistory(uuid);
            int i = 0;
            tsvnRegistry.SetUrlHistoryItem(uuid, i++, url);
            foreach (string item in urls)
                if (item != url) tsvnRegistry.SetUrlHistoryItem(uuid, i++, item);
        }

        /// <summary>
        /// Any value other than null or "0" maps to IfLanguageSpecified.
        /// </summary>
        public TortoiseSvnSpellCheckMode GetSpellCheckMode()
        {
            string value = tsvnRegistry.GetSpellChecker();
            return value == null || value == "0" ? TortoiseSvnSpellCheckMode.Always : TortoiseSvnSpellCheckMode.IfLanguageSpecified;
        }

        /// <summary>
        /// Stops at the first missing or empty message, unlike GetRepoURLHistory, which stops only
        /// on null.
        /// </summary>
        public string[] GetRecentLogMessages(string uuid)
        {
            List<string> messages = new List<string>();
            string item;
            for (int i = 0; !string.IsNullOrEmpty(item = tsvnRegistry.GetLogMessageHistoryItem(uuid, i)); i++)
                messages.Add(item);
            return messages.ToArray();
        }

        #endregion
    }
}
