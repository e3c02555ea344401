using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ManagedSVN;
using Xunit;
using MStatus = ManagedSVN.Status;
using P = PriveLix.Subversion;

namespace PriveLix.Tests
{
    // A repository made through the worker (create local repository, mkdir), seeded with the svn command line:
    // trunk/a.txt (svn:keywords "Rev Id", svn:eol-style native), trunk/b.txt, branches/b1 (a copy of trunk),
    // and big/ with many files for the cancel test.
    public sealed class WorkerFixture : IDisposable
    {
        public readonly string Dir, RepoUrl;

        public WorkerFixture()
        {
            // Each client generation has its own global worker pool, set up only when none exists
            // yet, so later fixtures in the process reuse it.
            if (ManagedSVN.WorkerProcessPool.GlobalPool == null)
                ManagedSVN.MSVN.Initialize();
            if (P.WorkerProcessPool.GlobalPool == null)
                P.MSVN.Initialize();

            Dir = Path.Combine(Path.GetTempPath(), "PriveLixWorkerTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            var client = new Client();
            client.CreateLocalRepository(Path.Combine(Dir, "repo"));
            RepoUrl = new Uri(Path.Combine(Dir, "repo")).AbsoluteUri;
            client.MkDir(new[] { RepoUrl + "/trunk", RepoUrl + "/branches" }, "layout");

            string seed = Path.Combine(Dir, "seed");
            Svn("checkout", RepoUrl + "/trunk", seed);
            // $Rev$ is committed unexpanded; with svn:keywords the working file shows it expanded
            // while the pristine keeps this form, which Pristine_keywords_and_translation relies
            // on.
            File.WriteAllText(Path.Combine(seed, "a.txt"), "one\n$Rev$\nthree\n");
            File.WriteAllText(Path.Combine(seed, "b.txt"), "b\n");
            Svn("add", Path.Combine(seed, "a.txt"), Path.Combine(seed, "b.txt"));
            Svn("propset", "svn:keywords", "Rev Id", Path.Combine(seed, "a.txt"));
            Svn("propset", "svn:eol-style", "native", Path.Combine(seed, "a.txt"));
            Svn("commit", "-m", "files", seed);
            // b1 is a server-side copy made after the files commit, so it contains a.txt and
            // b.txt.
            Svn("copy", "-m", "branch", RepoUrl + "/trunk", RepoUrl + "/branches/b1");

            string big = Path.Combine(Dir, "big");
            Directory.CreateDirectory(big);
            // 2000 files make a checkout of big long enough to be canceled partway through.
            for (int i = 0; i < 2000; i++)
                File.WriteAllText(Path.Combine(big, "f" + i + ".txt"), i + "\n");
            Svn("import", "-m", "many files", big, RepoUrl + "/big");
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }

        public static string Svn(params string[] args)
        {
            // --non-interactive keeps svn from prompting, so a call that needs input fails instead
            // of hanging.
            var psi = new ProcessStartInfo("svn", string.Join(" ", new[] { "--non-interactive" }.Concat(args).Select(a => "'" + a + "'")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (var proc = Process.Start(psi))
            {
                // Reading stdout to the end before waiting for exit keeps a large output from
                // filling the pipe and stalling svn.
                string output = proc.StandardOutput.ReadToEnd();
                proc.WaitForExit();
                // A non-zero exit fails the test, with the command in the message.
                Assert.True(proc.ExitCode == 0, "svn " + string.Join(" ", args));
                return output;
            }
        }
    }

    // ManagedSVN.Client and PriveLix.Subversion.SvnClient as their callers use them, against the worker
    // (vsvnvswrk.exe, started from x64/ beside the client assemblies) doing the work with svn.
    public class WorkerTests : IClassFixture<WorkerFixture>
    {
        private readonly WorkerFixture fx;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test has its own Client and event
        /// subscriptions.
        /// </summary>
        private readonly Client client = new Client();

        public WorkerTests(WorkerFixture fx)
        {
            this.fx = fx;
        }

        private string Checkout(string branch = "trunk")
        {
            // Eight hex characters of a GUID keep working-copy names unique within Dir.
            string wc = Path.Combine(fx.Dir, "wc-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            client.Checkout(fx.RepoUrl + "/" + branch, wc, false, null);
            return wc;
        }

        // A working copy of a new copy of trunk, for a test that commits.
        private string CheckoutCopy(out string branch)
        {
            // Copies trunk server-side to a branch unique to this test, so its commits move
            // neither trunk nor other tests' branches.
            branch = "branches/" + Guid.NewGuid().ToString("N").Substring(0, 8);
            WorkerFixture.Svn("copy", "-m", "copy", fx.RepoUrl + "/trunk", fx.RepoUrl + "/" + branch);
            return Checkout(branch);
        }

        private Dictionary<string, MStatus> Status(string path, bool getAll)
        {
            var statuses = new Dictionary<string, MStatus>();
            // Collects every reported path; Dictionary.Add would throw if a path were reported
            // twice.
            client.GetStatus(path, true, getAll, false, false, (p, s) => statuses.Add(p, s));
            return statuses;
        }

        [Fact]
        public void Repository_created_by_the_worker_has_the_directories_made_by_mkdir()
        {
            // CheckRepoPath tells a missing path, a file, an empty folder and a folder with
            // entries apart; tags is missing until mkdir creates it empty.
            Assert.Equal(Client.PathStatus.FilledFolder, client.CheckRepoPath(fx.RepoUrl));
            Assert.Equal(Client.PathStatus.FilledFolder, client.CheckRepoPath(fx.RepoUrl + "/branches"));
            Assert.Equal(Client.PathStatus.File, client.CheckRepoPath(fx.RepoUrl + "/trunk/a.txt"));
            Assert.Equal(Client.PathStatus.NotFound, client.CheckRepoPath(fx.RepoUrl + "/tags"));
            client.MkDir(new[] { fx.RepoUrl + "/tags" });
            Assert.Equal(Client.PathStatus.EmptyFolder, client.CheckRepoPath(fx.RepoUrl + "/tags"));
        }

        [Fact]
        public void Checkout_notifies_and_status_reports_every_item()
        {
            var notes = new List<WcNotify>();
            // Subscribed before Checkout, so the adds and the final completion are captured.
            client.ItemOperation += notes.Add;
            string wc = Checkout();
            string a = Path.Combine(wc, "a.txt");

            Assert.Contains(notes, n => n.action == NotifyAction.UpdateAdd && n.path == a && n.Kind == SvnNodeKind.File);
            // The last notification is the completion, carrying the same revision that svn info
            // reports for the new working copy.
            Assert.Equal(NotifyAction.UpdateCompleted, notes.Last().action);
            Assert.Equal(WorkerFixture.Svn("info", "--show-item", "revision", wc).Trim(), notes.Last().Revision.ToString());

            // With getAll set, unchanged items are reported too: the root and its two files.
            var all = Status(wc, true);
            Assert.Equal(new[] { wc, a, Path.Combine(wc, "b.txt") }, all.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.Equal(WcStatusKind.Normal, all[a].NodeStatus);
            Assert.Equal(SvnNodeKind.Dir, all[wc].WcNodeKind);
            Assert.Equal(fx.RepoUrl + "/trunk/a.txt", all[a].Url);
            Assert.True(client.IsVersionedPath(a));

            File.AppendAllText(a, "four\n");
            File.WriteAllText(Path.Combine(wc, "c.txt"), "c");
            // Without getAll, only changed items come back, the modified a.txt and the unversioned
            // c.txt, hence the count of 2.
            var changed = Status(wc, false);
            Assert.Equal(2, changed.Count);
            Assert.Equal(WcStatusKind.Modified, changed[a].CompatTextStatus);
            Assert.Equal(WcStatusKind.Unversioned, changed[Path.Combine(wc, "c.txt")].NodeStatus);
        }

        [Fact]
        public void Add_exclude_and_revert()
        {
            string wc = Checkout();
            string c = Path.Combine(wc, "c.txt"), b = Path.Combine(wc, "b.txt");
            File.WriteAllText(c, "c");
            var notes = new List<WcNotify>();
            client.ItemOperation += notes.Add;

            // c.txt becomes Added; b.txt, after ExcludeNode, shows as Deleted while its file stays
            // on disk.
            client.AddNode(c, true, true);
            Assert.Equal(WcStatusKind.Added, Status(c, true)[c].NodeStatus);
            client.ExcludeNode(b);
            Assert.Equal(WcStatusKind.Deleted, Status(b, true)[b].NodeStatus);
            Assert.True(File.Exists(b));

            // Reverting both undoes the add, leaving c.txt unversioned, and the delete, leaving
            // b.txt Normal. The notes run add, delete, then one revert per path.
            client.Revert(new[] { c, b }, false, null);
            Assert.False(client.IsVersionedPath(c));
            Assert.Equal(WcStatusKind.Normal, Status(b, true)[b].NodeStatus);
            Assert.Equal(new[] { NotifyAction.Add, NotifyAction.Delete, NotifyAction.Revert, NotifyAction.Revert }, notes.Select(n => n.action).ToArray());
        }

        [Fact]
        public void Properties_and_ignores()
        {
            string wc = Checkout();
            // The value spans two lines, and it is read back below with trailing newlines trimmed.
            client.SetProperty(wc, "svn:ignore", "*.log\nbuild");
            Assert.Equal("*.log\nbuild", client.GetProperty(wc, "svn:ignore").TrimEnd('\n'));
            Assert.Equal("Rev Id", client.GetProperty(Path.Combine(wc, "a.txt"), "svn:keywords"));
            // A property that was never set reads as null.
            Assert.Null(client.GetProperty(wc, "svn:externals"));
            Assert.False(client.HasSvnNeedsLock(Path.Combine(wc, "a.txt")));

            File.WriteAllText(Path.Combine(wc, "x.log"), "");
            Assert.True(client.IsIgnoredPath(Path.Combine(wc, "x.log")));
            Assert.False(client.IsIgnoredPath(Path.Combine(wc, "a.txt")));
            // With explicit patterns, x.obj matches the bracket class *.[Oo][Bb][Jj], letter by
            // letter in either case.
            Assert.True(client.IsIgnoredPath(Path.Combine(wc, "obj", "x.obj"), new[] { "*.o", "*.[Oo][Bb][Jj]" }));
            Assert.False(client.IsIgnoredPath(Path.Combine(wc, "x.cs"), new[] { "*.obj" }));
            Assert.Contains("*.o", client.GetGlobalIgnores());

            // Setting null removes the property.
            client.SetProperty(wc, "svn:ignore", null);
            Assert.Null(client.GetProperty(wc, "svn:ignore"));
        }

        [Fact]
        public void Switch_moves_the_working_copy_to_the_branch()
        {
            string wc = Checkout();
            // Passes -1 as the revision; the revision returned has to equal the repository's
            // latest revision as svn info reports it.
            int head = client.Switch(wc, fx.RepoUrl + "/branches/b1", -1, null);
            Assert.Equal(fx.RepoUrl + "/branches/b1", client.GetURL(wc));
            Assert.Equal(fx.RepoUrl, client.GetRepositoryRootURL(Path.Combine(wc, "a.txt")));
            Assert.Equal(WorkerFixture.Svn("info", "--show-item", "revision", fx.RepoUrl).Trim(), head.ToString());
        }

        [Fact]
        public void Upgrade_of_a_current_working_copy()
        {
            // svn 1.14 makes only its own working copy format, so there is nothing older to upgrade here.
            string wc = Checkout();
            client.UpgradeWc(wc, null);
            // A working copy that is already current stays versioned after UpgradeWc, and a file
            // inside it resolves to the checkout directory.
            Assert.Equal(Client.PathState.Versioned, client.GetPathState(wc));
            Assert.Equal(wc, client.GetOldWcRoot(Path.Combine(wc, "a.txt")));
        }

        [Fact]
        public void Pristine_keywords_and_translation()
        {
            string wc = Checkout();
            string a = Path.Combine(wc, "a.txt");
            int rev = client.GetLastChangedRevision(a);
            // The pristine keeps the keyword collapsed, while the working file shows it expanded
            // with the last changed revision.
            Assert.Equal("one\n$Rev$\nthree\n", File.ReadAllText(client.GetPristineFileName(a)));
            Assert.Contains("$Rev: " + rev + " $", File.ReadAllText(a));

            var translation = client.GetTranslateStringsParams(a);
            // svn:eol-style native gives "\n" on the platform these tests run on.
            Assert.Equal("\n", translation.Eol);
            Assert.Equal(rev.ToString(), translation.Keywords["Revision"]);
            Assert.StartsWith("a.txt " + rev + " ", (string)translation.Keywords["Id"]);
            // Only Rev is in the keyword table passed in, so Rev is expanded, CRLF becomes "\n",
            // and $Id$ is left as it is.
            Assert.Equal(new[] { "x $Rev: " + rev + " $\n", "$Id$" },
                client.TranslateStrings(new[] { "x $Rev$\r\n", "$Id$" }, true, new TranslationParams("\n", new System.Collections.Hashtable { { "Rev", rev.ToString() } })));
            // Expanded forms collapse back to $Rev$ and $Id$ for the names given.
            Assert.Equal(new[] { "$Rev$ $Id$" }, client.CollapseKeywords(new[] { "$Rev: 12 $ $Id: a.txt 12 $" }, new[] { "Rev", "Id" }));
            // The value "Rev Id" expands to Rev's synonyms LastChangedRevision and Revision, then
            // Rev and Id.
            Assert.Equal(new[] { "LastChangedRevision", "Revision", "Rev", "Id" }, client.GetKeywords("Rev Id"));

            string baseFile = Path.Combine(fx.Dir, Guid.NewGuid().ToString("N"));
            File.AppendAllText(a, "four\n");
            // The base file is the pristine text with keywords expanded and without the local
            // fourth line.
            client.PrepareBaseFile(a, baseFile);
            Assert.Equal("one\n$Rev: " + rev + " $\nthree\n", File.ReadAllText(baseFile));
            Assert.False(client.IsFileBinary(a));
        }

        [Fact]
        public void Text_conflict_information_and_resolve()
        {
            // Both working copies are of the same fresh branch: theirs commits a new b.txt, and
            // mine makes a conflicting local edit.
            string branch, mine = CheckoutCopy(out branch), theirs = Checkout(branch);
            File.WriteAllText(Path.Combine(theirs, "b.txt"), "theirs\n");
            WorkerFixture.Svn("commit", "-m", "theirs", theirs);
            File.WriteAllText(Path.Combine(mine, "b.txt"), "mine\n");

            var notes = new List<P.WcNotify>();
            var svnClient = new P.SvnClient();
            svnClient.ItemOperation += notes.Add;
            string b = Path.Combine(mine, "b.txt");
            // The newer client's Update returns one revision per path, which has to equal the
            // revision of theirs' commit.
            int[] revisions = svnClient.Update(new[] { mine }, -1);
            Assert.Equal(client.GetLastChangedRevision(Path.Combine(theirs, "b.txt")), revisions.Single());
            // The conflicting file is reported with the content state Conflicted.
            Assert.Contains(notes, n => n.Path == b && n.ContentState == NotifyState.Conflicted);

            // The three sides are the original text, the committed text and the local text; the
            // repository-relative path lies under the test's branch.
            var info = client.GetTextConflictInformation(b);
            Assert.Equal("b\n", File.ReadAllText(info.BasePath));
            Assert.Equal("theirs\n", File.ReadAllText(info.TheirsPath));
            Assert.Equal("mine\n", File.ReadAllText(info.MinePath));
            Assert.Equal(branch + "/b.txt", info.MineRepoRelPath);
            Assert.Equal(revisions[0], info.TheirsVersion.Rev);
            // A file without a conflict gives null.
            Assert.Null(client.GetTextConflictInformation(Path.Combine(mine, "a.txt")));

            string merged = Path.Combine(fx.Dir, Guid.NewGuid().ToString("N"));
            File.WriteAllText(merged, "merged\n");
            // Resolving with a merged file puts its text into b.txt and leaves the file Modified
            // instead of conflicted.
            Assert.True(client.ResolveTextConflict(b, merged));
            Assert.Equal("merged\n", File.ReadAllText(b));
            Assert.Equal(WcStatusKind.Modified, Status(b, true)[b].NodeStatus);
        }

        [Fact]
        public void Remote_session_lists_directories()
        {
            using (var session = client.OpenRemoteSession(fx.RepoUrl + "/branches"))
            {
                Assert.Equal(fx.RepoUrl, session.GetRepositoryRootUrl());
                // The session is opened on branches, so its path relative to the root is
                // "branches"; GetDirectories names directories relative to the repository root,
                // where "" is the top level.
                Assert.Equal("branches", session.GetRelativePath());
                Assert.Subset(new HashSet<string>(client.GetDirectories(session, "")), new HashSet<string> { "big", "branches", "trunk" });
                Assert.Contains("b1", client.GetDirectories(session, "branches"));
            }
            // The worker went back to the pool in step: the next request is answered.
            Assert.Equal(Client.PathStatus.FilledFolder, client.CheckRepoPath(fx.RepoUrl + "/trunk"));
        }

        [Fact]
        public void Errors_come_as_svn_error_chains()
        {
            string wc = Checkout();
            string missing = Path.Combine(wc, "missing.txt");
            // A path missing from the working copy throws WC_PATH_NOT_FOUND, with a second svn
            // error inside it.
            var ex = Assert.Throws<SvnException>(() => client.GetURL(missing));
            Assert.Equal(ErrorCode.WC_PATH_NOT_FOUND, ex.ErrorCode);
            Assert.Equal(ErrorCode.BASE + 9, ((SvnException)ex.InnerException).ErrorCode);
            // Both the missing file and a directory outside any working copy read as Unversioned.
            Assert.Equal(Client.PathState.Unversioned, client.GetPathState(missing));
            Assert.Equal(Client.PathState.Unversioned, client.GetPathState(fx.Dir));

            // A failed checkout names the missing URL in its message and points to a log file that
            // exists.
            ex = Assert.Throws<SvnException>(() => client.Checkout(fx.RepoUrl + "/nothere", Path.Combine(fx.Dir, "x"), false, null));
            Assert.Contains("nothere", ex.Message);
            Assert.True(File.Exists(ex.LogFilePath), ex.LogFilePath);
        }

        [Fact]
        public void Cancel_stops_a_running_checkout()
        {
            using (var canceler = new Canceler())
            {
                int notes = 0;
                // Cancels on the first notification, so the checkout stops long before it has
                // written the 2000 files.
                client.ItemOperation += n =>
                {
                    if (notes++ == 0)
                        canceler.Cancel();
                };
                string wc = Path.Combine(fx.Dir, "canceled");
                var ex = Assert.Throws<SvnException>(() => client.Checkout(fx.RepoUrl + "/big", wc, false, canceler));
                Assert.Equal(ErrorCode.CANCELLED, ex.ErrorCode);
                Assert.True(Directory.GetFiles(wc).Length < 2000);
            }
        }

        [Fact]
        public void Login_prompt_through_svnserve()
        {
            var logins = new List<string>();
            // Each client gets a fresh config directory, so no credentials cached by earlier runs
            // apply.
            var authClient = new Client(Path.Combine(fx.Dir, "config-" + Guid.NewGuid().ToString("N")));
            authClient.SimpleAuth += (realm, initial) =>
            {
                logins.Add(realm);
                // The first answer is rejected, so the prompt comes a second time, and the second
                // answer is accepted; the realm starts with the server's URL.
                return logins.Count == 1 ? new SimpleCredentials("alice", "wrong", false) : new SimpleCredentials("alice", "secret", false);
            };
            string wc = Path.Combine(fx.Dir, "svnserve-wc");
            authClient.Checkout("svn://127.0.0.1:3690/repo/trunk", wc, false, null);
            Assert.Equal(2, logins.Count);
            Assert.StartsWith("svn://127.0.0.1", logins[0]);
            Assert.True(authClient.IsVersionedPath(wc));

            // A client with no SimpleAuth handler cannot log in, and its checkout fails with
            // RA_CANNOT_CREATE_SESSION.
            var refused = new Client(Path.Combine(fx.Dir, "config-" + Guid.NewGuid().ToString("N")));
            var ex = Assert.Throws<SvnException>(() => refused.Checkout("svn://127.0.0.1:3690/repo/trunk", Path.Combine(fx.Dir, "refused"), false, null));
            Assert.Equal(ErrorCode.RA_CANNOT_CREATE_SESSION, ex.ErrorCode);
        }

        [Fact]
        public void Ssl_server_trust_prompt_through_apache()
        {
            SSLServerCertInfo cert = null;
            SSLServerTrustCredentials asked = null;
            var sslClient = new Client(Path.Combine(fx.Dir, "config-" + Guid.NewGuid().ToString("N")));
            sslClient.AuthSSLServerTrust += (realm, info, initial) =>
            {
                cert = info;
                asked = initial;
                // Answers with the same failures it was asked about, which accepts the
                // certificate.
                return new SSLServerTrustCredentials(initial.Failures, false);
            };
            string wc = Path.Combine(fx.Dir, "dav-wc");
            sslClient.Checkout("https://127.0.0.1:8443/svn/repo/trunk", wc, false, null);
            Assert.Equal("localhost", cert.Hostname);
            Assert.Equal(SSLAuthFailures.UnknownCA | SSLAuthFailures.CNMismatch, asked.Failures);
            Assert.Equal(59, cert.FingerPrint.Length);
            Assert.Equal("https://127.0.0.1:8443/svn/repo/trunk", sslClient.GetURL(wc));

            // Without a trust handler the checkout fails, with the untrusted-certificate error
            // inside the outer one.
            var untrusted = new Client(Path.Combine(fx.Dir, "config-" + Guid.NewGuid().ToString("N")));
            var ex = Assert.Throws<SvnException>(() => untrusted.Checkout("https://127.0.0.1:8443/svn/repo/trunk", Path.Combine(fx.Dir, "untrusted"), false, null));
            Assert.Equal(ErrorCode.RA_SERF_SSL_CERT_UNTRUSTED, ((SvnException)ex.InnerException).ErrorCode);
        }

        [Fact]
        public void SvnClient_partial_commit_text_base_and_working_copy_info()
        {
            string branch, wc = CheckoutCopy(out branch);
            string a = Path.Combine(wc, "a.txt");
            var svnClient = new P.SvnClient();
            // The working file gets a changed first line and an added fourth line; the part file
            // holds only the first change.
            File.WriteAllText(a, "ONE\n$Rev$\nthree\nfour\n");
            string part = Path.Combine(fx.Dir, Guid.NewGuid().ToString("N"));
            File.WriteAllText(part, "ONE\n$Rev$\nthree\n");

            // PartialCommit commits the part file's text as the new a.txt, while the working file
            // keeps the fourth line.
            var result = svnClient.PartialCommit(a, part, "first line only", CancellationToken.None);
            Assert.Equal(result.Revision, svnClient.GetLastChangedRevision(a));
            Assert.Equal("ONE\n$Rev$\nthree\nfour\n", File.ReadAllText(a));
            using (var text = new StreamReader(svnClient.GetTextBase(a, false)))
                Assert.Equal("ONE\n$Rev$\nthree\n", text.ReadToEnd());

            var root = svnClient.GetWcRoot(a);
            Assert.Equal(wc, root.RootPath);
            // A fresh checkout reports format 31 and needs no upgrade.
            Assert.Equal(P.WcFormat.Format31, root.WcFormat);
            Assert.False(root.RequiresUpgrade);
            // A property set on the root appears in a.txt's list, because passing true brings in
            // properties from parent directories.
            svnClient.SetProperty(wc, "bugtraq:url", "http://tracker/%BUGID%");
            var props = svnClient.GetPropertyList(a, true);
            Assert.Equal("Rev Id", props["svn:keywords"]);
            Assert.Equal("http://tracker/%BUGID%", props["bugtraq:url"]);
            // Runs Cleanup with every flag set on the working copy after the commit; the test
            // passes only if nothing is thrown.
            svnClient.Cleanup(wc, true, true, true, true, true, CancellationToken.None);
        }
    }
}
