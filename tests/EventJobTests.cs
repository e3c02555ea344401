using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PriveLix.VS.Interface;
using PriveLix.VS.UI;
using VsHost;
using Xunit;

namespace PriveLix.Tests
{
    // The source-control jobs VS drives through events and the item, editor and Pending Changes commands
    // (shared/notes/jobs.md §4 rows 18-36, §5b), run through VsHost and the Coordinator on the JobTests working copy
    // (trunk/Demo/Demo.sln, Demo/App/App.csproj, Foo.cs, Bar.cs); the worker does the Subversion work.
    [Collection("TortoiseSVN")]
    public class EventJobTests : JobTests
    {
        private string Baz => Path.Combine(App, "Baz.cs");

        // §5b Connect when the solution opens, and the Solution Explorer status icons.
        [Fact]
        public void OpeningTheSolutionConnectsAndGivesStatusIcons()
        {
            File.AppendAllText(Foo, "// edited\n");
            InVs((vs, output) =>
            {
                Until(() => vs.GetPathStatus(Foo) != PathStatus.None, "the status of Foo.cs");
                Assert.Equal(PathStatus.Yellow, vs.GetPathStatus(Foo));
                Assert.Equal(PathStatus.Green, vs.GetPathStatus(Bar));
                Assert.Equal(RepoUrl + "/trunk", vs.Exec(Commands.WCRootCombo, null));
            });
        }

        // §4 #36 Refresh status: a lock taken outside VS (only .svn changes) shows after the refresh.
        [Fact]
        public void RefreshStatusRereadsTheWorkingCopy()
        {
            InVs((vs, output) =>
            {
                Until(() => vs.GetPathStatus(Bar) == PathStatus.Green, "the status of Bar.cs");
                WorkerFixture.Svn("lock", Bar);
                vs.Exec(Commands.RefreshStatus, null);
                Until(() => vs.StatusIcons.LockCount == 1, "the lock count");
            });
        }

        // §5b Files added, renamed and removed in Solution Explorer: svn add, move and delete.
        [Fact]
        public void SolutionExplorerAddRenameRemoveDoTheSameInTheWorkingCopy()
        {
            string bar2 = Path.Combine(App, "Bar2.cs");
            InVs((vs, output) =>
            {
                Until(() => vs.GetPathStatus(Foo) != PathStatus.None, "the status of Foo.cs");
                File.WriteAllText(Baz, "class Baz\n{\n}\n");
                Assert.True(vs.ExplorerAdd(Baz));
                Assert.True(vs.ExplorerRename(Bar, bar2));
                Assert.True(vs.ExplorerRemove(Foo));
            });
            Assert.Equal("A       " + Baz, Status(Baz));
            Assert.Equal("A  +    " + bar2, Status(bar2));
            Assert.Equal("D       " + Bar, Status(Bar));
            Assert.Equal("D       " + Foo, Status(Foo));
        }

        // §5b QueryEdit of a svn:needs-lock file: the program asks TortoiseSVN for the lock; with none taken, no edit.
        [Fact]
        public void EditingANeedsLockFileAsksForTheLock()
        {
            WorkerFixture.Svn("propset", "svn:needs-lock", "*", Foo);
            WorkerFixture.Svn("commit", "-m", "needs lock", Wc);
            WorkerFixture.Svn("update", Wc);
            InVs((vs, output) =>
            {
                Until(() => vs.GetPathStatus(Foo) != PathStatus.None, "the status of Foo.cs");
                VSQueryEditResultFlags flags;
                Assert.Equal(VSQueryEditResult.QER_EditNotOK, vs.QueryEdit(Foo, out flags));
                Assert.True(flags.HasFlag(VSQueryEditResultFlags.QER_CheckoutCanceledOrFailed));
                Assert.Equal(VSQueryEditResult.QER_EditOK, vs.QueryEdit(Bar, out flags));
            });
            Assert.Equal(new[] { "TortoiseProc.exe /command:lock /path:" + Foo + " /notempfile" }, Tortoise());
        }

        // §5b quick diff markers on an edited document, §4 #21 revert the changed block and #18 revert the whole file.
        [Fact]
        public void QuickDiffMarksTheEditAndRevertsABlockAndTheFile()
        {
            string original = File.ReadAllText(Foo);
            InVs((vs, output) =>
            {
                Until(() => vs.GetPathStatus(Foo) != PathStatus.None, "the status of Foo.cs");
                Program.Do(vs, new[] { "--type", Foo + ":3", "    int a2;" }, 0);
                HostTextBuffer buffer = vs.Editor.Find(Foo);
                Until(() => buffer.Markers.Length == 1, "one quick diff marker");
                Assert.Equal(2, buffer.Markers[0].ModifiedStart);

                buffer.CaretLine = 2;
                vs.Exec(Commands.QuickDiffRevert, null);
                Assert.Equal(original, buffer.Text);
                Until(() => buffer.Markers.Length == 0, "no quick diff marker");

                Program.Do(vs, new[] { "--type", Foo + ":1", "class Foo2" }, 0);
                Program.Do(vs, new[] { "--type", Foo + ":4", "    int b2;" }, 0);
                Until(() => buffer.Markers.Length == 2, "two quick diff markers");
                vs.Exec(Commands.CodeRevert, null);
                Assert.Equal(original, buffer.Text);
            });
        }

        // §5 Pending Changes list (#35) and §4 #19 revert from Pending Changes: svn status is clean afterwards.
        [Fact]
        public void PendingChangesListsTheChangesAndRevertsThem()
        {
            File.AppendAllText(Foo, "// edited\n");
            InVs((vs, output) =>
            {
                Until(() => vs.PendingChanges.Items.Any(i => i.FullPath == Foo), "Foo.cs in Pending Changes");
                Assert.DoesNotContain(vs.PendingChanges.Items, i => i.FullPath == Bar);

                vs.PendingChanges.Select(Foo);
                WhenShown<Form>(box => box.AcceptButton.PerformClick());
                vs.Exec(Commands.PendingChangesRevert, null);
                Until(() => !vs.PendingChanges.Items.Any(), "an empty Pending Changes list");
            });
            Assert.Equal("", WorkerFixture.Svn("status", Wc).Trim());
        }

        // §4 #26 Add, #27 Exclude (unversioned, file kept, ignored) from Solution Explorer.
        [Fact]
        public void AddAndExcludeTheSelectedItems()
        {
            File.WriteAllText(Baz, "class Baz\n{\n}\n");
            InVs((vs, output) =>
            {
                Until(() => vs.GetPathStatus(Bar) != PathStatus.None, "the status of Bar.cs");
                vs.Select(Baz);
                vs.Exec(Commands.ItemAdd, null);
                vs.Select(Bar);
                vs.Exec(Commands.ItemExclude, null);
            });
            Assert.Equal("A       " + Baz, Status(Baz));
            Assert.Equal("D       " + Bar, Status(Bar));
            Assert.True(File.Exists(Bar));
            Assert.Equal("Bar.cs", WorkerFixture.Svn("propget", "svn:ignore", App).Trim());
        }

        // §4 #28 Add to ignore list from Pending Changes: the parent folder's svn:ignore names the file.
        [Fact]
        public void AddToIgnoreListSetsSvnIgnore()
        {
            File.WriteAllText(Baz, "class Baz\n{\n}\n");
            InVs((vs, output) =>
            {
                Until(() => vs.PendingChanges.Items.Any(i => i.FullPath == Baz), "Baz.cs in Pending Changes");
                vs.PendingChanges.Select(Baz);
                vs.Exec(Commands.PendingChangesAddToIgnoreList, null);
            });
            Assert.Equal("Baz.cs", WorkerFixture.Svn("propget", "svn:ignore", App).Trim());
        }

        // §4 #24 Edit conflicts of a real text conflict through the internal merge model: accepted, it is resolved.
        [Fact]
        public void EditConflictsMergesAndResolves()
        {
            string other = Path.Combine(Dir, "other");
            WorkerFixture.Svn("checkout", RepoUrl + "/trunk", other);
            string otherFoo = Path.Combine(other, "Demo", "App", "Foo.cs");
            File.WriteAllText(otherFoo, File.ReadAllText(otherFoo).Replace("int a;", "int theirs;"));
            WorkerFixture.Svn("commit", "-m", "theirs", other);
            File.WriteAllText(Foo, File.ReadAllText(Foo).Replace("int a;", "int mine;"));
            WorkerFixture.Svn("update", "--accept", "postpone", Wc);
            Assert.StartsWith("C", Status(Foo));

            InVs((vs, output) =>
            {
                Until(() => vs.GetPathStatus(Foo) == PathStatus.Red, "the conflict of Foo.cs");
                vs.Select(Foo);
                vs.Exec(Commands.ItemEditConflicts, null);
                HostMergeWindow window = vs.Diff.MergeWindows.Single();
                Assert.Contains("int theirs;", File.ReadAllText(window.Params.TheirsPath));
                Assert.Contains("int mine;", File.ReadAllText(window.Params.MinePath));
                File.WriteAllText(window.Params.MergedPath, "class Foo\n{\n    int both;\n    int b;\n}\n");
                window.Finish(true);
            });
            Assert.Equal("M       " + Foo, Status(Foo));
            Assert.Contains("int both;", File.ReadAllText(Foo));
        }
    }
}
