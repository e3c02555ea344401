/*
 * Tests PriveLix.Core's status, ignore and file-operation services. Two tests use real checkouts
 * of the fixture repository, and one feeds a hand-built status tree to StatusHolder. Checkout
 * gives each test that touches disk its own working copy, so these tests share nothing but the
 * fixture's repository. The status-manager test must subscribe, Connect, start UpdateWorkingCopy
 * and then wait for PathStatusChanged before it reads any colour.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ManagedSVN;
using PriveLix.Core;
using Xunit;

namespace PriveLix.Tests
{
    // The rules that PriveLix.Core's status, ignore and file-operation services hold, on working copies of the
    // WorkerFixture repository (trunk/a.txt, trunk/b.txt), with the worker doing the Subversion work.
    public class CoreTests : IClassFixture<WorkerFixture>
    {
        private readonly WorkerFixture fx;

        public CoreTests(WorkerFixture fx)
        {
            this.fx = fx;
        }

        private string Checkout()
        {
            // The folder name is the fixture directory plus "core-" and the first 8 hex digits of
            // a new GUID, such as core-3f2a9c1b, so repeated runs never reuse a working copy.
            string wc = Path.Combine(fx.Dir, "core-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            using (var client = new Client())
                client.Checkout(fx.RepoUrl + "/trunk", wc, false, null);
            return wc;
        }

        private static RawStatus Raw(WcStatusKind kind, bool locked = false)
        {
            // Raw passes the same kind in two slots and fixed values elsewhere, so kind and the
            // lock flag are the only inputs these tests vary.
            return new RawStatus(SvnNodeKind.File, kind, kind, WcStatusKind.None, 1, null, locked, false, null, -1, EditedStatus.Unknown);
        }

        [Fact]
        public void Status_manager_reads_the_working_copy_and_rolls_the_colours_up_to_the_root()
        {
            string wc = Checkout();
            File.AppendAllText(Path.Combine(wc, "a.txt"), "changed\n");
            File.WriteAllText(Path.Combine(wc, "new.txt"), "new\n");

            using (var manager = new StatusManager())
            using (var changed = new ManualResetEvent(false))
            {
                // The handler is attached before Connect and UpdateWorkingCopy, so a status event
                // raised early is not missed.
                manager.PathStatusChanged += (paths, fullRefresh) => changed.Set();
                manager.Connect(wc);
                manager.UpdateWorkingCopy(false);
                // The 30-second wait makes a missing event fail the test instead of hanging it.
                Assert.True(changed.WaitOne(30000), "no PathStatusChanged");

                // a.txt was modified, so it is Yellow. b.txt is untouched, so it is Green. new.txt
                // is unversioned, so it is Unknown. The root takes Yellow from a.txt.
                Assert.Equal(VisualStatus.Yellow, manager.GetStatus(Path.Combine(wc, "a.txt")).IntegralStatus);
                Assert.Equal(VisualStatus.Green, manager.GetStatus(Path.Combine(wc, "b.txt")).IntegralStatus);
                Assert.Equal(VisualStatus.Unknown, manager.GetStatus(Path.Combine(wc, "new.txt")).IntegralStatus);
                Assert.Equal(VisualStatus.Yellow, manager.GetWCStatus().IntegralStatus);

                // Pending changes hold both the modified and the unversioned file but not the
                // unchanged one.
                var pending = manager.GetPendingChanges().Select(p => Path.GetFileName(p.FullPath)).ToArray();
                Assert.Contains("a.txt", pending);
                Assert.Contains("new.txt", pending);
                Assert.DoesNotContain("b.txt", pending);
            }
        }

        [Fact]
        public void Roll_up_takes_the_worst_colour_and_counts_locks_of_the_subtree()
        {
            string root = Path.Combine(Path.GetTempPath(), "roll");
            var holder = new StatusHolder(root);
            string sep = Path.DirectorySeparatorChar.ToString();
            // Child paths are relative to root and joined with the platform separator, matching
            // what Path.Combine builds in the lookups below.
            holder.UpdateStatuses(new StatusRoot(root, new[]
            {
                new StatusRoot.RecursiveStatus("", Raw(WcStatusKind.Normal)),
                new StatusRoot.RecursiveStatus("src", Raw(WcStatusKind.Normal)),
                new StatusRoot.RecursiveStatus("src" + sep + "a.cs", Raw(WcStatusKind.Modified)),
                new StatusRoot.RecursiveStatus("src" + sep + "b.cs", Raw(WcStatusKind.Conflicted, locked: true)),
                new StatusRoot.RecursiveStatus("doc", Raw(WcStatusKind.Normal)),
                new StatusRoot.RecursiveStatus("doc" + sep + "c.txt", Raw(WcStatusKind.Ignored)),
            }));

            // src holds a Modified and a Conflicted file, so it rolls up to Red, and root takes
            // Red from src. doc holds only an ignored file and stays Green. The single locked b.cs
            // gives a lock count of 1.
            Assert.Equal(VisualStatus.Red, holder.GetStatus(root).IntegralStatus);
            Assert.Equal(VisualStatus.Red, holder.GetStatus(Path.Combine(root, "src")).IntegralStatus);
            Assert.Equal(VisualStatus.Green, holder.GetStatus(Path.Combine(root, "doc")).IntegralStatus);
            Assert.Equal(1, holder.GetIntegralLocksCount(root));
            Assert.True(holder.IsIgnored(Path.Combine(root, "doc", "c.txt")));
        }

        [Fact]
        public void Ignore_list_tells_a_pattern_match_from_an_explicit_entry_and_removes_only_the_entry()
        {
            string wc = Checkout();
            string log = Path.Combine(wc, "build.log");
            string obj = Path.Combine(wc, "obj");
            File.WriteAllText(log, "x");
            Directory.CreateDirectory(obj);

            using (var client = new Client())
            {
                IgnoreManager.SetIgnores(client, wc, new[] { "*.log" });
                IgnoreManager.Add(client, obj);
                // Adding obj twice still leaves a single entry, as the next assertion checks.
                IgnoreManager.Add(client, obj);

                Assert.Equal(new[] { "*.log", "obj" }, IgnoreManager.GetIgnores(client, wc));
                Assert.True(IgnoreManager.IsIgnored(client, log));
                // build.log is ignored only through the *.log pattern, so it is not an explicit
                // entry.
                Assert.False(IgnoreManager.IsIgnoredExplicitly(client, log));
                Assert.True(IgnoreManager.IsIgnoredExplicitly(client, obj));
                Assert.False(IgnoreManager.IsIgnored(client, Path.Combine(wc, "a.txt")));

                // Removing build.log finds no explicit entry and leaves *.log in place. Removing
                // obj drops only its own entry.
                IgnoreManager.Remove(client, log);
                IgnoreManager.Remove(client, obj);
                Assert.Equal(new[] { "*.log" }, IgnoreManager.GetIgnores(client, wc));
            }
        }
    }
}
