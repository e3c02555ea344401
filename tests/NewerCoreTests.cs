/*
 * Checks how the newer core turns worker notifications into output-pane text, how WcRootSet maps
 * paths to working-copy roots, and an update run end to end through ModalOperationSite. The first
 * two tests build notifications and roots in memory under a fixed temp path, so nothing is created
 * on disk. The third uses WorkerFixture's repository and the svn command line to set up a tree
 * conflict before the update task runs. The update test then checks the file, the status bar text
 * and the output pane.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ManagedSVN;
using PriveLix.Core;
using PriveLix.VS.Interface;
using Xunit;
using P = PriveLix.Subversion;

namespace PriveLix.Tests
{
    // Rules the newer PriveLix.Core classes rest on: the output-pane wording of worker notifications in both client
    // generations, and the working-copy root set the newer commands read.
    public class NewerCoreTests
    {
        /// <summary>
        /// A fixed working-copy root under the temp directory; the in-memory tests only build paths
        /// beneath it and never create it.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "wc");

        /// <summary>
        /// Builds a file notification under Root with the given action and content state; the
        /// property state is always Unchanged, and the revision defaults to 7, the number the
        /// "Completed ... at revision 7." expectations rely on.
        /// </summary>
        private static P.WcNotify Notify(NotifyAction action, string relativePath, NotifyState content = NotifyState.Unchanged, long revision = 7)
        {
            // The path is made absolute against Root, so GetMessage has a root prefix to strip
            // off.
            return new P.WcNotify(Path.Combine(Root, relativePath), null, action, SvnNodeKind.File, null, content, NotifyState.Unchanged, revision);
        }

        [Fact]
        public void Subversion_notifications_read_like_ManagedSVN_ones_and_get_solution_words_them_as_a_checkout()
        {
            var builder = new NotifyMessageBuilder();
            string file = Path.Combine("sub", "f.txt");

            Assert.Equal(file + " : updated", builder.GetMessage(Root, Notify(NotifyAction.UpdateUpdate, file, NotifyState.Changed)));
            Assert.Equal(file + " : added", builder.GetMessage(Root, Notify(NotifyAction.CommitAdded, file)));
            Assert.Equal("Update external : ext", builder.GetMessage(Root, Notify(NotifyAction.UpdateExternal, "ext")));
            // A completion names its path relative to the root, unless it is the root itself:
            // "ext" gives "Completed ext at revision 7.", while Root combined with "." drops the
            // name.
            Assert.Equal("Completed ext at revision 7.", builder.GetMessage(Root, Notify(NotifyAction.UpdateCompleted, "ext")));
            Assert.Equal("Completed at revision 7.", builder.GetMessage(Root, Notify(NotifyAction.UpdateCompleted, ".")));

            // The get-solution builder rewords the same external notification as a checkout, and
            // it reports an update start with the full path in quotes instead of a relative one.
            var getSolution = new GetSolutionNotifyMessageBuilder();
            Assert.Equal("Checking out external : ext", getSolution.GetMessage(Root, Notify(NotifyAction.UpdateExternal, "ext")));
            Assert.Equal(string.Format("Checking out '{0}'...", Path.Combine(Root, "sub")), getSolution.GetMessage(Root, Notify(NotifyAction.UpdateStarted, "sub")));
        }

        [Fact]
        public void Root_set_finds_the_deepest_root_and_the_newest_known_format()
        {
            string inner = Path.Combine(Root, "lib");
            // Each root gets its info lazily from its factory: the primary root is format 31 and
            // the nested one is format 32.
            var primary = new WcRootSet.WcRoot(Root, () => new P.WcRootInfo(Root, false, P.WcFormat.Format31));
            var nested = new WcRootSet.WcRoot(inner, () => new P.WcRootInfo(inner, false, P.WcFormat.Format32));
            // A root outside Root whose factory returns null adds no format, so MaxWCFormat has to
            // pass over it.
            var unknown = new WcRootSet.WcRoot(Path.Combine(Path.GetTempPath(), "other"), () => null);
            var roots = new WcRootSet(primary, new[] { nested, unknown });

            // Both Root and lib contain lib/a.cs; the deeper root, lib, is the one returned.
            Assert.Equal(inner, roots.FindRootPath(Path.Combine(inner, "a.cs")));
            Assert.Equal(Root, roots.FindRootPath(Path.Combine(Root, "b.cs")));
            Assert.Null(roots.FindRootPath(Path.Combine(Path.GetTempPath(), "elsewhere", "c.cs")));
            // Contains matches a root path exactly, not a file that lies inside a root.
            Assert.True(roots.Contains(inner));
            Assert.False(roots.Contains(Path.Combine(inner, "a.cs")));
            // This is the higher of 31 and 32 among the roots whose info is known; the null root
            // is ignored.
            Assert.Equal(P.WcFormat.Format32, roots.MaxWCFormat);
            // The empty set has neither a format nor a primary root.
            Assert.Null(WcRootSet.Empty.MaxWCFormat);
            Assert.Null(WcRootSet.Empty.PrimaryRootPath);
        }

        // The operation's status view: shown while the operation runs, closed by ModalOperationSite when it ends.
        private sealed class StatusView : IOperationStatusView
        {
            /// <summary>
            /// Close sets this event and ShowModal waits on it, so ShowModal returns only after the
            /// site has closed the view, and it fails the test after two minutes.
            /// </summary>
            private readonly ManualResetEventSlim closed = new ManualResetEventSlim();

            public void ShowModal() { Assert.True(closed.Wait(TimeSpan.FromMinutes(2))); }

            public void Close() { closed.Set(); }
        }

        [Fact]
        public void Update_task_updates_the_working_copy_and_resolves_its_tree_conflict_by_the_recommended_option()
        {
            // Two working copies of trunk: theirs commits a change to a.txt and deletes b.txt,
            // while mine edits b.txt. Updating mine therefore brings the change to a.txt and
            // raises a tree conflict on b.txt, a local edit against an incoming delete.
            using (var fx = new WorkerFixture())
            {
                string mine = Path.Combine(fx.Dir, "mine"), theirs = Path.Combine(fx.Dir, "theirs");
                WorkerFixture.Svn("checkout", fx.RepoUrl + "/trunk", mine);
                WorkerFixture.Svn("checkout", fx.RepoUrl + "/trunk", theirs);
                File.WriteAllText(Path.Combine(theirs, "a.txt"), "theirs\n");
                WorkerFixture.Svn("delete", Path.Combine(theirs, "b.txt"));
                WorkerFixture.Svn("commit", "-m", "theirs", theirs);
                string b = Path.Combine(mine, "b.txt");
                File.WriteAllText(b, "edited\n");

                using (var form = new Form())
                {
                    // The host collects the status bar text and the pane collects the task's
                    // output; the asserts below read both.
                    var vs = new VsHost.VisualStudioHost(form);
                    var output = new VsHost.OutputPane();
                    var roots = new WcRootSet(new WcRootSet.WcRoot(mine, () => null), new WcRootSet.WcRoot[0]);
                    var task = new UpdateTask(new[] { mine }, roots, new OptionsAccessor(), new PriveLix.Subversion.SvnClient());
                    // Started off the test's synchronization context: StatusView.ShowModal blocks where a real view pumps messages.
                    using (var model = new OperationStatusViewModel("Update"))
                        System.Threading.Tasks.Task.Run(() => ModalOperationSite.Execute(task.ExecuteAsync, new StatusView(), model, vs, ProgressDialogDelay.NoDelay, output)).Wait();

                    // The incoming change to a.txt reached mine.
                    Assert.Equal("theirs\n", File.ReadAllText(Path.Combine(mine, "a.txt")));
                    // The status bar ends with the revision the update reached.
                    Assert.Matches(@"^Updated to revision \d+$", vs.StatusText);
                    Assert.Contains("a.txt : updated", output.Text.ToString());
                    Assert.Contains("Resolving conflicts:", output.Text.ToString());
                    // The recommended resolution keeps the local edit. In svn status output the
                    // seventh column (index 6) holds C for a tree conflict, and lines too short to
                    // have it map to "", so no line may show C there.
                    Assert.Equal("edited\n", File.ReadAllText(b));
                    Assert.DoesNotContain("C", WorkerFixture.Svn("status", b).Split('\n').Select(l => l.Length > 6 ? l.Substring(6, 1) : ""));
                }
            }
        }
    }
}
