/*
 * Maps each request code to a handler that reads its arguments from the pipe in the exact order
 * the client writes them, runs svn through the Svn helpers or works on files directly, and writes
 * the reply. Most handlers answer with the success code, a payload and the terminator. Some first
 * stream records: status items, notifications from svn's output lines, or data chunks. A few
 * answer without a terminator (translated lines, session open and close) or not at all
 * (translation setup). Static fields carry state from one request to the next: the translation
 * settings and the session's config and root. Any exception propagates to the request loop, which
 * sends a failure reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace PriveLix.Worker
{
    /// <summary>
    /// One method per request: it reads the request's arguments in the order the client writes
    /// them, does the work with svn, and writes the reply the client reads.
    /// </summary>
    static class Requests
    {
        /// <summary>Request code -> handler; the codes are the numbers ManagedSVN's Client.cs writes.</summary>
        public static Dictionary<int, Action> Table() => new Dictionary<int, Action>
        {
            [1] = PathState,
            [2] = () => Status(false),
            [3] = GetProperty,
            [4] = GetKeywords,
            [5] = PristinePath,
            [6] = TranslatePrepare,
            [7] = TranslateLine,
            [8] = TranslateEnd,
            [9] = () => PathUrls(false),
            [10] = SetProperty,
            [11] = Delete,
            [12] = Add,
            [13] = () => CopyMove("copy"),
            [14] = () => CopyMove("move"),
            [15] = Switch,
            [16] = Upgrade,
            [17] = () => Checkout(false),
            [18] = () => CreateRepository(false),
            [19] = () => MkDir(false),
            [20] = () => CheckRepoPath(false),
            [21] = GlobalIgnores,
            [22] = IsIgnored,
            [23] = OldWcRoot,
            [24] = CanCopyMove,
            [25] = IoRemove,
            [26] = IoRename,
            [27] = () => EnsureConfig(false),
            [29] = IsFileBinary,
            [30] = PrepareBaseFile,
            [31] = Revert,
            [32] = () => TranslateParams(false),
            [33] = LastChangedRevision,
            [34] = TextConflictInfo,
            [35] = ResolveTextConflict,
            [36] = OpenSession,
            [37] = CloseSession,
            [38] = GetDirectories,
            // PriveLix.Subversion's own requests (its IpcCommand): Int64 handles, notifications with a URL.
            [39] = P(PartialCommit),
            [40] = P(PropertyList),
            [41] = P(WcRoot),
            [42] = P(() => PathUrls(true)),
            [43] = P(() => Status(true)),
            [44] = P(() => Checkout(true)),
            [45] = P(() => CreateRepository(true)),
            [46] = P(Switch),
            [47] = P(() => MkDir(true)),
            [48] = P(() => CheckRepoPath(true)),
            [49] = P(Cat),
            [50] = P(() => TranslateParams(true)),
            [51] = P(Upgrade),
            [52] = P(Revert),
            [53] = P(() => EnsureConfig(true)),
            [54] = P(Cleanup),
            [55] = P(ResolveConflicts),
            [56] = P(Update),
        };

        /// <summary>
        /// Wraps a handler so Ipc.P is already true when it reads its first argument. Under P,
        /// Ipc.Handle reads an Int64 instead of an Int32, and SendNotify adds a null URL field. The
        /// request loop sets P back to false before every request, so the flag lasts only for the
        /// wrapped call. Switch, Upgrade and Revert appear both bare and wrapped, so the same
        /// method reads a 4-byte or an 8-byte handle depending on the request code. A code missing
        /// from the table, such as 28, makes the loop stop the worker.
        /// </summary>
        static Action P(Action serve) => () =>
        {
            Ipc.P = true;
            serve();
        };

        // Codes the worker sends to PriveLix.Subversion only.
        const int Data = 12, ResolveTreeConflict = 13;

        // ---- helpers

        static void Ok()
        {
            // The plain success reply with no payload: code 0, then End writes the terminator and
            // flushes.
            Ipc.Put(Ipc.Success);
            Ipc.End();
        }

        /// <summary>
        /// Maps svn's kind words to the client's numbers: "file" gives 1, "dir" 2, null or "none"
        /// 0, and any other word, such as "symlink", gives 3.
        /// </summary>
        static int Kind(string kind) => kind == "file" ? 1 : kind == "dir" ? 2 : kind == null || kind == "none" ? 0 : 3;

        /// <summary>
        /// Reports what is on disk now, in the same numbering as Kind. It never yields 3, and a
        /// path that is gone gives 0.
        /// </summary>
        static int DiskKind(string path) => File.Exists(path) ? 1 : Directory.Exists(path) ? 2 : 0;

        /// <summary>
        /// The index of a name is the client's status number: "none" is 1, "normal" 3, "conflicted"
        /// 10, "incomplete" 14. Slot 0 is null so that no name maps to 0.
        /// </summary>
        static readonly string[] statusNames = { null, "none", "unversioned", "normal", "added", "missing", "deleted", "replaced",
            "modified", "merged", "conflicted", "ignored", "obstructed", "external", "incomplete" };

        /// <summary>
        /// Array.IndexOf gives -1 for an unknown name and 0 for null, and Math.Max raises both to 1
        /// ("none"). For example, "modified" gives 8, and a new word from svn gives 1.
        /// </summary>
        static int StatusKind(string name) => Math.Max(1, Array.IndexOf(statusNames, name));

        /// <summary>
        /// Indexed by the client's depth number, 0 to 3. DepthName turns any number outside that
        /// range into null.
        /// </summary>
        static string[] Depths = { "empty", "files", "immediates", "infinity" };

        /// <summary>
        /// Uses only the first entry of svn info's XML. Callers read child elements of the result
        /// directly, so an unversioned target ends as a failure reply.
        /// </summary>
        static XElement Info(string target) => Svn.Xml("info", "--xml", target).Element("entry");

        static string Temp(string text)
        {
            // GetTempFileName already creates the empty file under a unique name. A null text is
            // written as an empty file, and the caller must delete the file.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, text ?? "");
            return file;
        }

        // NotifyAction of svn's "Verb 'path'" lines.
        static readonly Dictionary<string, int> lineActions = new Dictionary<string, int>
        {
            ["Restored"] = 3, ["Reverted"] = 4, ["Resolved conflicted state of"] = 6, ["Skipped"] = 7,
            ["Fetching external item into"] = 12, ["Upgraded"] = 50, ["Merge conflicts in"] = 80, ["Tree conflict at"] = 82,
        };

        /// <summary>Turns svn's output lines into notifications (5): "A    path", "Reverted 'path'", "Checked out revision 3." ...</summary>
        static Action<string> Notifier(string target, bool update)
        {
            // The callback receives one output line at a time and tests the patterns in order, so
            // the first match wins. A line that matches none sends nothing. In non-update mode, "A
            // (bin)  x.png" becomes action 0 with the "(bin)" marker dropped, and "D    x" becomes
            // action 2.
            return line =>
            {
                Match m;
                // A revision summary always notifies the target passed to Notifier, not a path
                // taken from the line. Action 11 is used with both states at 1. "Updated to
                // revision 42." sends revision 42; every other notification sends -1.
                if ((m = Regex.Match(line, @"^(?:Checked out|Updated to|At) revision (\d+)\.$")).Success)
                    Ipc.SendNotify(target, 11, DiskKind(target), 1, 1, int.Parse(m.Groups[1].Value));
                else if ((m = Regex.Match(line, @"^(Reverted|Restored|Upgraded|Resolved conflicted state of|Skipped|Fetching external item into|Merge conflicts in|Tree conflict at) '(.*)'")).Success)
                    Ipc.SendNotify(m.Groups[2].Value, lineActions[m.Groups[1].Value], DiskKind(m.Groups[2].Value), 0, 0, -1);
                else if (update && (m = Regex.Match(line, @"^([ADUCGER ])([ UCG])([ B])([ C]) (.+)$")).Success && line.Substring(0, 4).Trim().Length > 0)
                {
                    // Update lines are fixed columns: content, properties, lock, tree conflict, a
                    // space, then the path. The Substring check skips lines whose first four
                    // columns are all blank; the regex match guarantees the line is at least six
                    // characters long.
                    string content = m.Groups[1].Value, props = m.Groups[2].Value, path = m.Groups[5].Value;
                    // For example, "   C a.c" has C in the fourth column and gives 39. "A    a.c"
                    // and "E    a.c" give 9, "D" gives 8, "R" gives 31, and "U", "G", "C" or a
                    // blank content column give 10.
                    int action = m.Groups[4].Value == "C" ? 39 : content == "A" || content == "E" ? 9 : content == "D" ? 8 : content == "R" ? 31 : 10;
                    // U maps to 5, G to 6 and C to 7. A blank column gives 2 when the action is 10
                    // and 0 otherwise. So "U    a.c" sends content state 5 and property state 2,
                    // and " U   a.c" sends content state 2 and property state 5.
                    Func<string, int> state = c => c == "U" ? 5 : c == "G" ? 6 : c == "C" ? 7 : action == 10 ? 2 : 0;
                    // svn names a file before it writes it (its work queue runs at the end of the directory).
                    int kind = action == 8 ? DiskKind(path) : Directory.Exists(path) ? 2 : 1;
                    // For a deletion, DiskKind reads the disk after svn has acted, so a removed
                    // node reports kind 0.
                    Ipc.SendNotify(path, action, kind, state(props), state(content), -1);
                }
                else if (!update && (m = Regex.Match(line, @"^([AD])\s+(?:\(bin\)\s+)?(.+)$")).Success)
                    Ipc.SendNotify(m.Groups[2].Value, m.Groups[1].Value == "A" ? 0 : 2, m.Groups[1].Value == "D" ? DiskKind(m.Groups[2].Value) : Directory.Exists(m.Groups[2].Value) ? 2 : 1, 0, 0, -1);
            };
        }

        /// <summary>
        /// Takes the last revision line in the output, so "At revision 5." followed by "Updated to
        /// revision 7." gives 7. It returns -1 when no such line exists.
        /// </summary>
        static int LastRevision(string output)
        {
            var ms = Regex.Matches(output, @"(?:Checked out|Updated to|At) revision (\d+)\.");
            return ms.Count == 0 ? -1 : int.Parse(ms[ms.Count - 1].Groups[1].Value);
        }

        // ---- requests

        static void PathState()
        {
            // Reads only the path. Its svn runs use whatever state the request loop's Svn.Reset()
            // left.
            string path = Ipc.Str();
            try
            {
                // Any failure other than the two unversioned codes propagates unchanged as the
                // reply.
                Svn.Run("info", "--depth", "empty", path);
            }
            catch (SvnFailure f) when (f.Has(155010, 155007))
            {
                // svn reports an unversioned target as a warning before its summary error: the warning is the cause.
                throw new SvnFailure(f.Chain.Where(e => e.Code != 200009).ToList());
            }
            // svn info reads a working copy whose last operation was interrupted; a write that changes nothing (deleting
            // a property no node has) is refused there with "run 'cleanup'" (E155037), which is the answer then.
            try
            {
                // The filter catches every failure except one with code 155037, so only the
                // cleanup case escapes as the reply. A successful run and every other failure both
                // fall through.
                Svn.Run("propdel", "-q", "--depth", "empty", "vsvnvswrk:none", path);
            }
            catch (SvnFailure f) when (!f.Has(155037))
            {
            }
            // The reply is always true here. The not-versioned and needs-cleanup outcomes reach
            // the client as failure replies instead.
            Ipc.Put(Ipc.Success);
            Ipc.Put(true);
            Ipc.End();
        }

        static void Status(bool p)
        {
            // The leading string goes to Svn.Reset. A cancel handle follows it only in the
            // wide-handle variant, so the plain variant passes 0.
            Svn.Reset(Ipc.Str(), p ? Ipc.Handle() : 0);
            string path = Ipc.Str();
            // In the wide variant, depth 1 gives "files" and 5 gives null, which adds no --depth.
            // In the plain variant, true gives "infinity" and false gives "immediates".
            string depth = p ? DepthName(Ipc.Int()) : Ipc.Bool() ? "infinity" : "immediates";
            bool all = Ipc.Bool(), noIgnore = Ipc.Bool(), ignoreExternals = Ipc.Bool();
            var args = new List<string> { "status", "--xml" };
            if (depth != null) args.AddRange(new[] { "--depth", depth });
            if (all) args.Add("-v");
            if (noIgnore) args.Add("--no-ignore");
            if (ignoreExternals) args.Add("--ignore-externals");
            args.Add(path);
            var entries = XElement.Parse(Svn.Run(args.ToArray())).Descendants("entry").ToList();
            // No entries together with warnings from svn means the target itself was rejected, so
            // the warnings become the failure chain.
            if (entries.Count == 0 && Svn.Warnings.Count > 0)
                throw new SvnFailure(Svn.Warnings);

            // svn status gives no node kinds, URLs or copy sources: svn info over the same depth does.
            var infos = new Dictionary<string, XElement>();
            // If info fails, infos stays empty and every record is sent with kind 0, a null URL
            // and no copy source, instead of the whole request failing.
            try
            {
                // When the depth is null, status ran at svn's own default while info runs at
                // infinity. The extra entries are only lookups and are never sent.
                foreach (var e in Svn.Xml("info", "--xml", "--depth", depth ?? "infinity", path).Elements("entry"))
                    infos[(string)e.Attribute("path")] = e;
            }
            catch (SvnFailure)
            {
            }

            foreach (var entry in entries)
            {
                // The info entry is found by the exact path string. An item whose path info spells
                // differently gets no info data.
                string item = entry.Attribute("path").Value;
                var ws = entry.Element("wc-status");
                string text = (string)ws.Attribute("item"), props = (string)ws.Attribute("props") ?? "none";
                bool tree = (string)ws.Attribute("tree-conflicted") == "true";
                XElement info;
                infos.TryGetValue(item, out info);
                var wcInfo = info?.Element("wc-info");
                // Any conflict flag makes the node "conflicted". Otherwise, text "normal" with
                // props "modified" makes it "modified", and any other case keeps the text status,
                // so "added" stays "added".
                string node = tree || text == "conflicted" || props == "conflicted" ? "conflicted" : text == "normal" && props == "modified" ? "modified" : text;
                // Keeps the content-only states. Unversioned, ignored, none and external become
                // "none", and the rest, such as "added" or "deleted", become "normal".
                string textOnly = new[] { "normal", "modified", "conflicted", "merged" }.Contains(text) ? text
                    : new[] { "unversioned", "ignored", "none", "external" }.Contains(text) ? "none" : "normal";

                // Each record is StatusItem followed by 17 fields in this fixed order. The
                // properties status fills both the sixth and the eighth field.
                Ipc.Put(Ipc.StatusItem);
                Ipc.Put(item);
                Ipc.Put(Kind((string)info?.Attribute("kind")));
                Ipc.Put(DiskKind(item));
                Ipc.Put(StatusKind(node));
                Ipc.Put(StatusKind(textOnly));
                Ipc.Put(StatusKind(props));
                Ipc.Put(StatusKind(text));
                Ipc.Put(StatusKind(props));
                Ipc.Put((string)info?.Element("url"));
                Ipc.Put(ws.Element("lock") != null);
                // An item with no revision attribute, such as an unversioned one, sends -1.
                Ipc.Put((int?)ws.Attribute("revision") ?? -1);
                Ipc.Put((string)ws.Attribute("copied") == "true");
                Ipc.Put((string)wcInfo?.Element("copy-from-url"));
                Ipc.Put((int?)wcInfo?.Element("copy-from-rev") ?? -1);
                Ipc.Put(text == "conflicted");
                Ipc.Put(props == "conflicted");
                Ipc.Put(tree);
                // Each record is flushed as soon as it is written, so the client can read it
                // before the terminator.
                Ipc.Flush();
            }
            // The terminator follows the last record. A target with no entries and no warnings
            // gives an empty list.
            Ok();
        }

        static string DepthName(int depth) => depth >= 0 && depth < Depths.Length ? Depths[depth] : null;

        static void GetProperty()
        {
            string path = Ipc.Str(), name = Ipc.Str();
            string value = null;
            try
            {
                // Values svn marks as base64, such as values with control characters, are decoded
                // and then read as UTF-8. A failure whose first error has code 200017 gives a null
                // value instead of a failure.
                var prop = Svn.Xml("propget", "--xml", name, path).Descendants("property").FirstOrDefault();
                if (prop != null)
                    value = (string)prop.Attribute("encoding") == "base64" ? Encoding.UTF8.GetString(Convert.FromBase64String(prop.Value)) : prop.Value;
            }
            catch (SvnFailure f) when (f.Chain[0].Code == 200017)
            {
            }
            Ipc.Put(Ipc.Success);
            Ipc.Put(value);
            Ipc.End();
        }

        static void GetKeywords()
        {
            var names = Subst.Names(Ipc.Str());
            Ipc.Put(Ipc.Success);
            Ipc.Put(names);
            Ipc.End();
        }

        static void PristinePath()
        {
            // wc-info must exist, which is the case only for a versioned node. A directory has no
            // checksum, so its pristine path is null.
            var wcInfo = Info(Ipc.Str()).Element("wc-info");
            string sha1 = (string)wcInfo.Element("checksum");
            // The pristine store is sharded by the first two hex digits: a checksum starting "ab"
            // lands in .svn/pristine/ab/, named after the full checksum with ".svn-base".
            string pristine = sha1 == null ? null
                : Path.Combine((string)wcInfo.Element("wcroot-abspath"), ".svn", "pristine", sha1.Substring(0, 2), sha1 + ".svn-base");
            Ipc.Put(Ipc.Success);
            Ipc.Put(pristine);
            Ipc.End();
        }

        /// <summary>
        /// Settings shared across requests: TranslatePrepare sets them, and every later
        /// TranslateLine uses them until the next prepare.
        /// </summary>
        static bool translateExpand;
        static string translateEol;
        static Dictionary<string, string> translateKeywords;

        /// <summary>
        /// Writes no reply. The client follows it with TranslateLine requests and then
        /// TranslateEnd.
        /// </summary>
        static void TranslatePrepare()
        {
            translateExpand = Ipc.Bool();
            translateEol = Ipc.Str();
            translateKeywords = Ipc.Map();
        }

        /// <summary>
        /// Each line gets only a TranslatedLine record and a flush, with no terminator.
        /// TranslateEnd closes the whole exchange.
        /// </summary>
        static void TranslateLine()
        {
            string line = Subst.Translate(Ipc.Str(), translateExpand, translateEol, translateKeywords);
            Ipc.Put(Ipc.TranslatedLine);
            Ipc.Put(line);
            Ipc.Flush();
        }

        static void TranslateEnd() => Ok();

        static void TranslateParams(bool p)
        {
            string path = Ipc.Str();
            // -v gives the values as well as the names, so both properties can be read from one
            // run.
            var props = Svn.Xml("proplist", "--xml", "-v", path).Descendants("property").ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
            string eolStyle, keywordsProp;
            props.TryGetValue("svn:eol-style", out eolStyle);
            props.TryGetValue("svn:keywords", out keywordsProp);
            // "native" takes the platform's line ending. An unset property or any other value
            // gives null, meaning the line endings are left alone.
            string eol = eolStyle == "native" ? Environment.NewLine : eolStyle == "LF" ? "\n" : eolStyle == "CRLF" ? "\r\n" : eolStyle == "CR" ? "\r" : null;
            // Subst.Values receives the node's info entry, and an unset svn:keywords gives an
            // empty map.
            var keywords = keywordsProp == null ? new Dictionary<string, string>() : Subst.Values(keywordsProp, Info(path));
            Ipc.Put(Ipc.Success);
            Ipc.Put(eol);
            Ipc.Put(keywords);
            // Only the wide variant adds this flag: true when either translation applies.
            if (p)
                Ipc.Put(eol != null || keywords.Count > 0);
            Ipc.End();
        }

        static void PathUrls(bool p)
        {
            // Replies with the repository root, then (wide variant only) the repository UUID, then
            // the node's URL.
            var info = Info(Ipc.Str());
            Ipc.Put(Ipc.Success);
            Ipc.Put((string)info.Element("repository").Element("root"));
            if (p)
                Ipc.Put((string)info.Element("repository").Element("uuid"));
            Ipc.Put((string)info.Element("url"));
            Ipc.End();
        }

        static void SetProperty()
        {
            // SetProperty, Delete, Add and the copy and move requests read the leading string for
            // Svn.Reset but no handle, whatever the request code.
            Svn.Reset(Ipc.Str());
            string path = Ipc.Str(), name = Ipc.Str(), value = Ipc.Str();
            // A null value means delete the property.
            if (value == null)
                Svn.Run("propdel", name, path);
            else
            {
                // -F reads the value from the file, so newlines or a leading dash in it reach svn
                // unchanged. The finally block removes the file even when svn fails.
                string file = Temp(value);
                try { Svn.Run("propset", name, "-F", file, path); }
                finally { File.Delete(file); }
            }
            Ok();
        }

        static void Delete()
        {
            Svn.Reset(Ipc.Str());
            string path = Ipc.Str();
            // When the flag is true, --keep-local leaves the files on disk while svn schedules
            // them for deletion.
            var args = new List<string> { "delete", path };
            if (Ipc.Bool())
                args.Add("--keep-local");
            Svn.Run(Notifier(path, false), args.ToArray());
            Ok();
        }

        static void Add()
        {
            Svn.Reset(Ipc.Str());
            string path = Ipc.Str();
            // The flags are read after the path, in the order they appear: recursive first
            // (infinity versus empty), then --parents.
            var args = new List<string> { "add", "--depth", Ipc.Bool() ? "infinity" : "empty", path };
            if (Ipc.Bool())
                args.Add("--parents");
            Svn.Run(Notifier(path, false), args.ToArray());
            Ok();
        }

        static void CopyMove(string op)
        {
            // Notifications fall back to the destination as their target, because that is where
            // svn's "A" lines point.
            Svn.Reset(Ipc.Str());
            string src = Ipc.Str(), dst = Ipc.Str();
            Svn.Run(Notifier(dst, false), op, src, dst);
            Ok();
        }

        static void Switch()
        {
            Svn.Reset(Ipc.Str(), Ipc.Handle());
            string path = Ipc.Str(), url = Ipc.Str();
            int rev = Ipc.Int();
            var args = new List<string> { "switch", url, path };
            // A negative revision adds no -r, so svn switches to HEAD.
            if (rev >= 0)
                args.AddRange(new[] { "-r", rev.ToString() });
            // The reply carries the revision svn reached, or -1 when the output has no revision
            // line.
            int result = LastRevision(Svn.Run(Notifier(path, true), args.ToArray()));
            Ipc.Put(Ipc.Success);
            Ipc.Put(result);
            Ipc.End();
        }

        static void Upgrade()
        {
            Svn.Reset(Ipc.Str(), Ipc.Handle());
            string path = Ipc.Str();
            Svn.Run(Notifier(path, false), "upgrade", path);
            Ok();
        }

        static void Checkout(bool p)
        {
            Svn.Reset(Ipc.Str(), Ipc.Handle());
            string url = Ipc.Str(), path = Ipc.Str();
            var args = new List<string> { "checkout", url, path };
            if (Ipc.Bool())
                args.Add("--ignore-externals");
            // The value goes unused but must still be read, or the next request would start inside
            // this one's arguments.
            if (p)
                Ipc.Int(); // store-pristine: svn 1.14 always keeps pristine copies
            Svn.Run(Notifier(path, true), args.ToArray());
            Ok();
        }

        static void CreateRepository(bool p)
        {
            Svn.Reset(Ipc.Str());
            string path = Ipc.Str();
            // Only the wide variant sends a compatible-version string. Null runs create without
            // the option.
            string compatible = p ? Ipc.Str() : null;
            if (compatible == null)
                Svn.Admin("create", path);
            else
                Svn.Admin("create", "--compatible-version", compatible, path);
            Ok();
        }

        static void MkDir(bool p)
        {
            Svn.Reset(Ipc.Str(), p ? Ipc.Handle() : 0);
            string[] urls = Ipc.Strs();
            string message = Ipc.Str();
            // --force-log stops svn from refusing a message that happens to name an existing file.
            // A null message becomes an empty one.
            Svn.Run(new[] { "mkdir", "--force-log", "-m", message ?? "" }.Concat(urls).ToArray());
            Ok();
        }

        static void CheckRepoPath(bool p)
        {
            Svn.Reset(Ipc.Str(), p ? Ipc.Handle() : 0);
            string url = Ipc.Str();
            int kind = 0;
            bool children = false;
            try
            {
                // show-item prints just the kind word. For example, "dir" becomes 2, and children
                // are then looked up with svn list.
                kind = Kind(Svn.Run("info", "--show-item", "kind", url).Trim());
                // children is true only for a directory whose listing is not blank, so a file or
                // an empty directory sends false.
                children = kind == 2 && Svn.Run("list", url).Trim().Length > 0;
            }
            catch (SvnFailure f) when (f.Has(200009))
            {
                // "non-existent in revision N": the repository is there, the path is not.
            }
            // A URL that is missing from an existing repository answers kind 0 and false. Any
            // other failure, such as an unreachable server, becomes a failure reply.
            Ipc.Put(Ipc.Success);
            Ipc.Put(kind);
            Ipc.Put(children);
            Ipc.End();
        }

        /// <summary>
        /// Used when the config file or its global-ignores line is absent.
        /// </summary>
        const string DefaultGlobalIgnores = "*.o *.lo *.la *.al .libs *.so *.so.[0-9]* *.a *.pyc *.pyo __pycache__ *.rej *~ #*# .#* .*.swp .DS_Store [Tt]humbs.db";

        static string[] ReadGlobalIgnores(string configDir)
        {
            // A null config directory means the user profile's .subversion folder.
            string file = Path.Combine(configDir ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".subversion"), "config");
            string value = DefaultGlobalIgnores, section = null;
            if (File.Exists(file))
                foreach (var line in File.ReadAllLines(file))
                {
                    // A bracketed line starts a new section. Only global-ignores inside
                    // [miscellany] is read, and a later line overrides an earlier one.
                    // Commented-out lines such as "# global-ignores =" don't match, because the
                    // pattern must start the line.
                    var m = Regex.Match(line, @"^\[(.*)\]");
                    if (m.Success)
                        section = m.Groups[1].Value;
                    else if (section == "miscellany" && (m = Regex.Match(line, @"^global-ignores\s*=\s*(.*)$")).Success)
                        value = m.Groups[1].Value;
                }
            // Spaces and tabs separate the patterns: "*.o  *.a" gives two entries, and an empty
            // value gives an empty array.
            return value.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        }

        static void GlobalIgnores()
        {
            var ignores = ReadGlobalIgnores(Ipc.Str());
            Ipc.Put(Ipc.Success);
            Ipc.Put(ignores);
            Ipc.End();
        }

        /// <summary>A glob pattern of svn:ignore / global-ignores (fnmatch: *, ?, [set]) as a regex.</summary>
        static bool Matches(string name, string pattern) =>
            Regex.IsMatch(name, "^" + Regex.Replace(pattern, @"\\\*|\\\?|\\\[|\\\]|[^\\*?\[\]]+|.", m =>
                m.Value == "*" ? ".*" : m.Value == "?" ? "." : m.Value == "[" || m.Value == "]" ? m.Value : Regex.Escape(m.Value)) + "$");

        static void IsIgnored()
        {
            Svn.Reset(Ipc.Str());
            string path = Ipc.Str();
            string[] ignores = Ipc.Strs();
            // With patterns, only the last name segment is matched, after trailing slashes are
            // trimmed. Matches turns '*' into '.*', '?' into '.' and passes '[' and ']' through as
            // a character class, so "[Tt]humbs.db" becomes "^[Tt]humbs\.db$". An empty pattern
            // list answers false, and only a null list falls back to svn status.
            bool ignored;
            if (ignores != null)
                ignored = ignores.Any(pattern => Matches(Path.GetFileName(path.TrimEnd('/')), pattern));
            else
            {
                // A path with no status entry has a null status and counts as not ignored.
                var status = XElement.Parse(Svn.Run("status", "--xml", "--depth", "empty", path)).Descendants("wc-status").FirstOrDefault();
                ignored = (string)status?.Attribute("item") == "ignored";
            }
            Ipc.Put(Ipc.Success);
            Ipc.Put(ignored);
            Ipc.End();
        }

        static void OldWcRoot()
        {
            Svn.Reset(Ipc.Str());
            string path = Ipc.Str(), root;
            // Normally svn prints the root directly. An old working copy instead fails with
            // 155036, and the root is taken from the quoted path in its "too old" message. If no
            // such message is present, First throws and the request fails.
            try
            {
                root = Svn.Run("info", "--show-item", "wc-root", path).Trim();
            }
            catch (SvnFailure f) when (f.Has(155036))
            {
                // "The working copy at '/x' is too old (format 29 ...)" names the root of the old working copy
                // (it follows "Please see the 'svn upgrade' command" in the chain).
                root = Regex.Match(f.Chain.First(e => e.Code == 155036 && e.Message.Contains("too old")).Message, "'([^']*)'").Groups[1].Value;
            }
            Ipc.Put(Ipc.Success);
            Ipc.Put(root);
            Ipc.End();
        }

        static void CanCopyMove()
        {
            Svn.Reset(Ipc.Str());
            string src = Ipc.Str(), dst = Ipc.Str();
            bool move = Ipc.Bool();
            int ability = 0;
            string reason = null;
            // A recursive verbose status of the source gives every node's conflict flags and
            // revision for the checks below.
            var statuses = XElement.Parse(Svn.Run("status", "--xml", "-v", src)).Descendants("wc-status").ToList();
            // The destination's parent counts as versioned when it holds a .svn directory.
            // Otherwise svn info must exit with 0; --non-interactive stops it from waiting for a
            // prompt.
            string parent = Path.GetDirectoryName(dst);
            // The checks run in order and the first match sets the answer: conflict 1, unversioned
            // parent 2, mixed revisions 3, and 0 when none applies.
            if (statuses.Any(s => (string)s.Attribute("item") == "conflicted" || (string)s.Attribute("props") == "conflicted" || (string)s.Attribute("tree-conflicted") == "true"))
            {
                ability = 1;
                reason = "'" + src + "' is in conflict";
            }
            else if (!Directory.Exists(Path.Combine(parent, ".svn")) && Svn.Exec("svn", new[] { "info", "--non-interactive", parent }, null).ExitCode != 0)
            {
                ability = 2;
                reason = "'" + parent + "' is not under version control";
            }
            else if (move && Directory.Exists(src) && statuses.Select(s => (string)s.Attribute("revision")).Where(r => r != null && r != "-1").Distinct().Count() > 1)
            {
                // Only a directory move is checked. Revisions are counted as distinct values,
                // leaving out missing ones and "-1", so nodes at 5, 5 and 7 give two values and
                // count as mixed.
                ability = 3;
                reason = "'" + src + "' has mixed revisions";
            }
            // The reason string is null exactly when ability is 0.
            Ipc.Put(Ipc.Success);
            Ipc.Put(ability);
            Ipc.Put(reason);
            Ipc.End();
        }

        static void IoRemove()
        {
            string path = Ipc.Str();
            if (Directory.Exists(path))
            {
                // Read-only files would make the delete throw, so each file's attributes are reset
                // first. A path that does not exist is answered with success.
                foreach (var file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                    File.SetAttributes(file, FileAttributes.Normal);
                Directory.Delete(path, true);
            }
            else if (File.Exists(path))
            {
                File.SetAttributes(path, FileAttributes.Normal);
                File.Delete(path);
            }
            Ok();
        }

        static void IoRename()
        {
            string from = Ipc.Str(), to = Ipc.Str();
            // Anything that is not an existing directory is treated as a file, so a missing source
            // makes File.Move throw, which becomes a failure reply.
            if (Directory.Exists(from))
                Directory.Move(from, to);
            else
                File.Move(from, to);
            Ok();
        }

        static void EnsureConfig(bool p)
        {
            // Any svn run creates the config dir and its default files.
            Svn.Reset(p ? Ipc.Str() : null);
            // The plain variant reads no argument at all and passes null to Svn.Reset.
            Svn.Run("--version", "--quiet");
            Ok();
        }

        static void IsFileBinary()
        {
            string path = Ipc.Str();
            string mime = null;
            try
            {
                mime = Svn.Xml("propget", "--xml", "svn:mime-type", path).Descendants("property").FirstOrDefault()?.Value;
            }
            catch (SvnFailure f) when (f.Chain[0].Code == 200017)
            {
            }
            bool binary;
            if (mime != null)
                binary = !mime.StartsWith("text/") && mime != "image/x-xbitmap" && mime != "image/x-xpixmap";
            else
            {
                // As svn_io_detect_mimetype: a NUL byte, or more than 15% control bytes in the first 1024.
                var buf = new byte[1024];
                int n;
                using (var f = File.OpenRead(path))
                    n = f.Read(buf, 0, buf.Length);
                var head = buf.Take(n).ToArray();
                // Tab, LF, CR, FF and BS don't count as control bytes. With n = 1000, the
                // threshold is 150, so 151 control bytes mean binary. An empty file has n = 0 and
                // counts as text.
                binary = head.Contains((byte)0) || head.Count(b => b < 0x20 && b != 9 && b != 10 && b != 13 && b != 12 && b != 8) > n * 0.15;
            }
            Ipc.Put(Ipc.Success);
            Ipc.Put(binary);
            Ipc.End();
        }

        static void PrepareBaseFile()
        {
            string path = Ipc.Str(), output = Ipc.Str();
            // The BASE text is written as raw bytes, overwriting any existing output file.
            File.WriteAllBytes(output, Svn.RunBytes(null, "cat", "-r", "BASE", path));
            Ok();
        }

        static void Revert()
        {
            Svn.Reset(Ipc.Str(), Ipc.Handle());
            string[] paths = Ipc.Strs();
            bool recursive = Ipc.Bool();
            // Without the recursive flag, no --depth is given and svn reverts only the named
            // paths.
            var args = new List<string> { "revert" };
            if (recursive)
                args.AddRange(new[] { "--depth", "infinity" });
            // Revision and path-free notifications go to the first path.
            Svn.Run(Notifier(paths.FirstOrDefault(), false), args.Concat(paths).ToArray());
            Ok();
        }

        static void LastChangedRevision()
        {
            string path = Ipc.Str();
            // Output that is not a number throws FormatException, which becomes failure 200000 in
            // the request loop.
            int rev = int.Parse(Svn.Run("info", "--show-item", "last-changed-revision", path).Trim());
            Ipc.Put(Ipc.Success);
            Ipc.Put(rev);
            Ipc.End();
        }

        /// <summary>
        /// Sends a presence flag, then the repository path and revision only when the version
        /// exists.
        /// </summary>
        static void PutVersion(XElement version)
        {
            Ipc.Put(version != null);
            if (version != null)
            {
                Ipc.Put((string)version.Attribute("path-in-repos"));
                Ipc.Put((int)version.Attribute("revision"));
            }
        }

        static void TextConflictInfo()
        {
            Svn.Reset(Ipc.Str());
            string path = Ipc.Str();
            var info = Info(path);
            // Only a text conflict counts here. A node with only a property or tree conflict
            // answers false with nothing after it.
            var conflict = info.Descendants("conflict").FirstOrDefault(c => (string)c.Attribute("type") == "text");
            Ipc.Put(Ipc.Success);
            Ipc.Put(conflict != null);
            if (conflict != null)
            {
                string dir = Path.GetDirectoryName(path);
                // svn info names the conflict files relative to the node's directory, so each is
                // joined with it. A missing element gives null.
                Func<string, string> file = name => (string)conflict.Element(name) == null ? null : Path.Combine(dir, (string)conflict.Element(name));
                var versions = conflict.Elements("version").ToList();
                // Order: old base file, left version, new base file, right version, own working
                // file, then the node's repository path.
                Ipc.Put(file("prev-base-file"));
                PutVersion(versions.FirstOrDefault(v => (string)v.Attribute("side") == "source-left"));
                Ipc.Put(file("cur-base-file"));
                PutVersion(versions.FirstOrDefault(v => (string)v.Attribute("side") == "source-right"));
                Ipc.Put(file("prev-wc-file"));
                // A relative URL of "^/trunk/a.c" is sent as "trunk/a.c".
                Ipc.Put(((string)info.Element("relative-url")).TrimStart('^', '/'));
            }
            Ipc.End();
        }

        static void ResolveTextConflict()
        {
            Svn.Reset(Ipc.Str());
            string node = Ipc.Str(), merged = Ipc.Str();
            // When the client merged into the node itself, nothing is copied.
            if (merged != node)
                File.Copy(merged, node, true);
            // Accepting "working" takes the file as it now is, which includes the merged text
            // copied just above.
            Svn.Run(Notifier(node, false), "resolve", "--accept", "working", node);
            // svn resolve can return without clearing the conflict, so the status is read again.
            // Any state other than conflicted counts as resolved.
            bool resolved = (string)Svn.Xml("status", "--xml", "--depth", "empty", node).Descendants("wc-status").First().Attribute("item") != "conflicted";
            Ipc.Put(Ipc.Success);
            Ipc.Put(resolved);
            Ipc.End();
        }

        // ---- PriveLix.Subversion's own requests

        /// <summary>Commits path with the text of contentsFile (the chosen part of its changes); the working file keeps all of them.</summary>
        static void PartialCommit()
        {
            Svn.Reset(Ipc.Str(), Ipc.Handle());
            string path = Ipc.Str(), contents = Ipc.Str(), message = Ipc.Str();
            // A copy of the full working file is taken first, because the next step overwrites it
            // with the text to commit.
            string working = Path.GetTempFileName();
            File.Copy(path, working, true);
            string output;
            try
            {
                File.Copy(contents, path, true);
                output = Svn.Run(Notifier(path, false), "commit", "--force-log", "-m", message ?? "", path);
            }
            finally
            {
                // The finally block puts the full working file back even when the commit fails, so
                // the user's uncommitted changes survive.
                File.Copy(working, path, true);
                File.Delete(working);
            }
            // A warning with code 165001 from a successful commit is passed on as hookError's
            // message. Its absence sends null.
            var hookError = Svn.Warnings.FirstOrDefault(e => e.Code == 165001);
            Ipc.Put(Ipc.Success);
            // If the output has no "Committed revision" line, int.Parse gets an empty string and
            // throws, which becomes a failure reply after the file is restored.
            Ipc.Put(int.Parse(Regex.Match(output, @"Committed revision (\d+)\.").Groups[1].Value));
            Ipc.Put(hookError?.Message);
            Ipc.Put(false);
            Ipc.End();
        }

        static void PropertyList()
        {
            Svn.Reset(Ipc.Str());
            string path = Ipc.Str();
            // The flag that follows the path asks for inherited properties as well.
            var args = new List<string> { "proplist", "--xml", "-v", path };
            if (Ipc.Bool())
                args.Add("--show-inherited-props");
            var props = new Dictionary<string, string>();
            // Inherited values come first, from the farthest parent; the node's own ones override them.
            foreach (var prop in Svn.Xml(args.ToArray()).Descendants().Where(e => e.Name == "inherited_property" || e.Name == "property"))
                props[(string)prop.Attribute("name")] = prop.Value;
            Ipc.Put(Ipc.Success);
            Ipc.Put(props);
            Ipc.End();
        }

        static void WcRoot()
        {
            Svn.Reset(Ipc.Str());
            // root stays null for a path outside any working copy, because the 155007 and 155010
            // failures are caught and ignored.
            string path = Ipc.Str(), root = null;
            bool upgrade = false;
            int format = -1;
            try
            {
                root = Svn.Run("info", "--show-item", "wc-root", path).Trim();
            }
            catch (SvnFailure f) when (f.Has(155036))
            {
                // The same "too old" message as in OldWcRoot names the root, and upgrade tells the
                // client the working copy needs svn upgrade.
                root = Regex.Match(f.Chain.First(e => e.Code == 155036 && e.Message.Contains("too old")).Message, "'([^']*)'").Groups[1].Value;
                upgrade = true;
            }
            catch (SvnFailure f) when (f.Has(155007, 155010))
            {
            }
            // The format is read only when wc.db exists under the root. Otherwise it stays -1.
            string db = root == null ? null : Path.Combine(root, ".svn", "wc.db");
            if (db != null && File.Exists(db))
            {
                // The working copy format is the SQLite user_version: 4 bytes big-endian at offset 60 of wc.db.
                var header = new byte[64];
                using (var f = File.OpenRead(db))
                    f.Read(header, 0, 64);
                // Bytes 00 00 00 1F at offsets 60 to 63 give 31.
                int version = header[60] << 24 | header[61] << 16 | header[62] << 8 | header[63];
                // Only formats 31 and 32 are reported. Any other version sends -1.
                format = version == 31 || version == 32 ? version : -1;
            }
            Ipc.Put(Ipc.Success);
            Ipc.Put(root);
            Ipc.Put(upgrade);
            Ipc.Put(format);
            Ipc.End();
        }

        static void Cat()
        {
            Svn.Reset(Ipc.Str(), Ipc.Handle());
            string path = Ipc.Str();
            bool expand = Ipc.Bool();
            // The value is read only to keep the stream aligned.
            Ipc.Bool(); // allowHydrate: svn 1.14 working copies always have their pristine text
            var args = new List<string> { "cat", "-r", "BASE", path };
            // --ignore-keywords sends keywords unexpanded, as stored in the repository.
            if (!expand)
                args.Add("--ignore-keywords");
            var text = Svn.RunBytes(null, args.ToArray());
            // Sends the text in 64 KiB Data records: 150000 bytes go as 65536, 65536 and 18928. An
            // empty file sends no record, only the success reply.
            for (int at = 0; at < text.Length; at += 65536)
            {
                Ipc.Put(Data);
                Ipc.Put(text.Skip(at).Take(65536).ToArray());
            }
            Ok();
        }

        static void Cleanup()
        {
            Svn.Reset(Ipc.Str(), Ipc.Handle());
            string path = Ipc.Str();
            // All five flags must be read to keep the stream aligned, although only vacuum and
            // externals change the arguments.
            bool breakLocks = Ipc.Bool(), fixTimestamps = Ipc.Bool(), clearDavCache = Ipc.Bool(), vacuum = Ipc.Bool(), externals = Ipc.Bool();
            // svn cleanup always breaks locks and fixes timestamps; the CLI keeps no DAV cache to clear.
            var args = new List<string> { "cleanup", path };
            if (vacuum) args.Add("--vacuum-pristines");
            if (externals) args.Add("--include-externals");
            Svn.Run(Notifier(path, false), args.ToArray());
            Ok();
        }

        // ConflictOption -> svn resolve --accept (AcceptCurrentWcState = 8 is the recommended choice for a tree conflict).
        static readonly Dictionary<int, string> accept = new Dictionary<int, string>
        {
            [1] = "base", [2] = "theirs-full", [3] = "working", [4] = "theirs-conflict", [5] = "mine-conflict",
            [6] = "working", [8] = "working", [9] = "mine-conflict", [10] = "mine-conflict",
        };

        static void ResolveConflicts()
        {
            Svn.Reset(Ipc.Str(), Ipc.Handle());
            string path = Ipc.Str();
            // Only a tree conflict is handled. A node without one, or with only text or property
            // conflicts, gets plain success.
            bool ask = Ipc.Bool();
            if (Info(path).Element("tree-conflict") != null)
            {
                int option = 8;
                if (ask)
                {
                    // The worker asks mid-request: code 13 with the proposed option 8, a flush so
                    // the client sees it, then a blocking read of the chosen option.
                    Ipc.Put(ResolveTreeConflict);
                    Ipc.Put(option);
                    Ipc.Flush();
                    option = Ipc.Int();
                }
                string choice;
                // 0 or -1 leaves the conflict in place. An option missing from the accept table,
                // such as 7, falls back to "working".
                if (option != 0 && option != -1)
                    Svn.Run(Notifier(path, false), "resolve", "--accept", accept.TryGetValue(option, out choice) ? choice : "working", path);
            }
            Ok();
        }

        static void Update()
        {
            Svn.Reset(Ipc.Str(), Ipc.Handle());
            string[] paths = Ipc.Strs();
            int rev = Ipc.Int();
            // A depth number outside 0 to 3 gives null and adds no depth argument. With sticky,
            // --set-depth changes the working copy's stored depth instead of limiting this one
            // run.
            string depth = DepthName(Ipc.Int());
            bool sticky = Ipc.Bool(), ignoreExternals = Ipc.Bool(), force = Ipc.Bool();
            // Read only to keep the stream aligned.
            Ipc.Bool(); // addsAsModification: svn update always treats an added node over an incoming add as a modification
            bool parents = Ipc.Bool();
            var args = new List<string> { "update" };
            if (rev >= 0) args.AddRange(new[] { "-r", rev.ToString() });
            if (depth != null) args.AddRange(new[] { sticky ? "--set-depth" : "--depth", depth });
            if (ignoreExternals) args.Add("--ignore-externals");
            if (force) args.Add("--force");
            if (parents) args.Add("--parents");
            string output = Svn.Run(Notifier(paths.FirstOrDefault(), true), args.Concat(paths).ToArray());
            // Summary lines are taken in output order and paired with the paths by index. Two
            // paths with "Updated to revision 7." and "At revision 7." give 7 and 7, and paths
            // beyond the lines found get -1.
            var revisions = Regex.Matches(output, @"^(?:Updated to|At) revision (\d+)\.", RegexOptions.Multiline).Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToList();
            Ipc.Put(Ipc.Success);
            Ipc.Put(paths.Length);
            for (int i = 0; i < paths.Length; i++)
                Ipc.Put(i < revisions.Count ? revisions[i] : -1);
            Ipc.End();
        }

        // ---- remote session: the worker stays with one client from open to close

        static string sessionConfig, sessionRoot;

        static void OpenSession()
        {
            // The leading string is kept in sessionConfig, because GetDirectories sends none and
            // reuses it.
            Svn.Reset(sessionConfig = Ipc.Str());
            string url = Ipc.Str();
            var info = Svn.Xml("info", "--xml", url).Element("entry");
            sessionRoot = (string)info.Element("repository").Element("root");
            // No terminator: the client keeps this worker for the session.
            Ipc.Put(Ipc.Success);
            Ipc.Put(sessionRoot);
            // The session path is the node's relative URL without "^/", unescaped: "^/my%20dir"
            // becomes "my dir".
            Ipc.Put(Uri.UnescapeDataString(((string)info.Element("relative-url")).TrimStart('^', '/')));
            Ipc.Flush();
        }

        static void CloseSession()
        {
            // Only the root is cleared. sessionConfig stays until the next OpenSession.
            sessionRoot = null;
            Ipc.Put(Ipc.Success);
            Ipc.Flush();
        }

        static void GetDirectories()
        {
            Svn.Reset(sessionConfig);
            string relpath = Ipc.Str();
            // Each segment is escaped on its own so the slashes survive: "a b/c" becomes root +
            // "/a%20b/c". An empty or null path lists the root.
            string url = string.IsNullOrEmpty(relpath) ? sessionRoot : sessionRoot + "/" + string.Join("/", relpath.Split('/').Select(Uri.EscapeDataString));
            // Files are dropped from the listing, leaving only the names of directories.
            var dirs = Svn.Xml("list", "--xml", url).Descendants("entry").Where(e => (string)e.Attribute("kind") == "dir").Select(e => (string)e.Element("name")).ToList();
            Ipc.Put(Ipc.Success);
            Ipc.Put(dirs);
            Ipc.End();
        }
    }
}
