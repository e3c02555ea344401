using System;
using System.IO;
using System.Linq;
using PriveLix.VS.Interface;
using PriveLix.VS.UI;
using VsHost;
using Xunit;

namespace PriveLix.Tests
{
    // The event-driven jobs and the editor and Pending Changes jobs that
    // JobTests does not already run, through VsHost and the Coordinator on the JobTests working copy
    // (trunk/Demo/Demo.sln, Demo/App/App.csproj, Foo.cs, Bar.cs), the worker doing the Subversion work. Not derived
    // from JobTests, so that its own tests do not run again here.
    [Collection("TortoiseSVN")]
    public partial class EventJobTests : IDisposable
    {
        readonly EventJobs jobs = new EventJobs();

        public void Dispose() { jobs.Dispose(); }

        [Fact] public void ConnectOnOpenAndDisconnectOnClose() { jobs.ConnectOnOpenAndDisconnectOnClose(); }
        [Fact] public void StatusFollowsChangesOnDisk() { jobs.StatusFollowsChangesOnDisk(); }
        [Fact] public void QuickDiffGoesFromChangeToChangeAndRevertsTheFile() { jobs.QuickDiffGoesFromChangeToChangeAndRevertsTheFile(); }
        [Fact] public void EditConflictsMergesAndResolves() { jobs.EditConflictsMergesAndResolves(); }
        [Fact] public void MarkResolved() { jobs.MarkResolved(); }
        [Fact] public void PendingChangesOpenAndViewInSolutionExplorer() { jobs.PendingChangesOpenAndViewInSolutionExplorer(); }
        [Fact] public void PendingChangesBranchAWorkingCopyRoot() { jobs.PendingChangesBranchAWorkingCopyRoot(); }
        [Fact] public void PendingChangesDoubleClickAndNextFile() { jobs.PendingChangesDoubleClickAndNextFile(); }
        [Fact] public void PendingChangesRevertFolderProperties() { jobs.PendingChangesRevertFolderProperties(); }
        [Fact] public void PendingChangesShowUnversionedAndDelete() { jobs.PendingChangesShowUnversionedAndDelete(); }
    }

    partial class EventJobs : JobTests
    {
        string Baz => Path.Combine(App, "Baz.cs");

        // Connect when the solution opens (status known, WC URL known and remembered for the switch combo), and
        // disconnect when it closes.
        public void ConnectOnOpenAndDisconnectOnClose()
        {
            InVs((vs, output) =>
            {
                Until(() => vs.GetPathStatus(Foo) == PathStatus.Green, "the status of Foo.cs");
                Assert.Equal(RepoUrl + "/trunk", vs.Exec(Commands.WCRootCombo, null));
                Assert.Contains(RepoUrl + "/trunk", (string[])vs.Exec(Commands.WCRootComboGetList, null));
                vs.CloseSolution();
                Assert.Equal(PathStatus.None, vs.GetPathStatus(Foo));
            });
        }

        // Auto-refresh: a file changed on disk turns yellow without Refresh Status.
        public void StatusFollowsChangesOnDisk()
        {
            InVs((vs, output) =>
            {
                Until(() => vs.GetPathStatus(Bar) == PathStatus.Green, "Bar.cs green");
                File.AppendAllText(Bar, "// changed\n");
                Until(() => vs.GetPathStatus(Bar) == PathStatus.Yellow, "Bar.cs yellow");
            });
        }

        // Next / previous change in the editor, revert the whole file to its committed text.
        public void QuickDiffGoesFromChangeToChangeAndRevertsTheFile()
        {
            string committed = File.ReadAllText(Foo);
            InVs((vs, output) =>
            {
                Until(() => vs.GetPathStatus(Foo) == PathStatus.Green, "the status of Foo.cs");
                Program.Do(vs, new[] { "--type", Foo + ":1", "class Foo2" }, 0);
                Program.Do(vs, new[] { "--type", Foo + ":4", "    int b2;" }, 0);
                HostTextBuffer buffer = vs.Editor.Find(Foo);
                Until(() => buffer.Markers.Length == 2, "two quick diff markers");

                buffer.CaretLine = 0;
                vs.Exec(Commands.QuickDiffNext, null);
                Assert.Equal(3, buffer.CaretLine);
                vs.Exec(Commands.QuickDiffPrev, null);
                Assert.Equal(0, buffer.CaretLine);

                vs.Exec(Commands.CodeRevert, null);
                Assert.Equal(committed, buffer.Text);
            });
        }

        // Edit conflicts of a real text conflict through the internal merge model: accepted, it is resolved.
        public void EditConflictsMergesAndResolves()
        {
            MakeConflict();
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

        // Mark resolved: offered for the conflicted file; TortoiseProc resolve of it.
        public void MarkResolved()
        {
            MakeConflict();
            InVs((vs, output) =>
            {
                vs.Select(Foo);
                Until(() => vs.GetPathStatus(Foo) == PathStatus.Red, "the conflict of Foo.cs");
                vs.Exec(Commands.ItemResolved, null);
                Until(() => Tortoise().Length > 0, "TortoiseProc");
            });
            Assert.Equal(new[] { "TortoiseProc.exe /command:resolve /path:" + Foo + " /notempfile" }, Tortoise());
        }

        // Open a file from Pending Changes, view it in Solution Explorer.
        public void PendingChangesOpenAndViewInSolutionExplorer()
        {
            File.AppendAllText(Foo, "// changed\n");
            InVs((vs, output) =>
            {
                Until(() => vs.PendingChanges.Items.Any(i => i.FullPath == Foo), "Foo.cs in Pending Changes");
                vs.PendingChanges.Select(Foo);
                vs.Exec(Commands.PendingChangesOpen, null);
                Assert.Equal(Foo, vs.GetActiveDocumentFrame().GetDocumentName());
                vs.Exec(Commands.PendingChangesViewInSolutionExplorer, null);
                Assert.Equal(new[] { Foo }, vs.Explorer.Selected);
            });
        }

        // Branch and Switch from Pending Changes: Branch only on a working-copy root row.
        public void PendingChangesBranchAWorkingCopyRoot()
        {
            File.AppendAllText(Foo, "// changed\n");
            InVs((vs, output) =>
            {
                Until(() => vs.PendingChanges.Items.Any(i => i.FullPath == Foo), "Foo.cs in Pending Changes");
                vs.PendingChanges.Select(Foo);
                Assert.NotEqual(CommandStatus.Enabled, vs.QueryCommandStatus(Commands.PendingChangesBranch));
                vs.PendingChanges.Select(Wc);
                vs.Exec(Commands.PendingChangesBranch, null);
                vs.Exec(Commands.PendingChangesSwitch, null);
                Until(() => Tortoise().Length == 2, "TortoiseProc");
            });
            Assert.Equal(new[] { "TortoiseProc.exe /command:copy /path:" + Wc + " /notempfile",
                "TortoiseProc.exe /command:switch /path:" + Wc + " /notempfile" }, Tortoise());
        }

        // Double-click in Pending Changes (by default: the changes, in the VS diff window against the committed
        // text), next changed file (opened, the caret on its first change).
        public void PendingChangesDoubleClickAndNextFile()
        {
            File.WriteAllText(Bar, File.ReadAllText(Bar).Replace("}", "    int c;\n}"));
            File.AppendAllText(Foo, "// changed\n");
            InVs((vs, output) =>
            {
                Until(() => new[] { Bar, Foo }.All(f => vs.PendingChanges.Items.Any(i => i.FullPath == f)), "Bar.cs and Foo.cs in Pending Changes");
                vs.PendingChanges.Select(Foo);
                vs.Exec(Commands.PendingChangesPrimaryAction, null);
                HostDiffWindow diff = vs.Diff.DiffWindows.Single();
                Assert.Equal(Foo, diff.FilePath);
                Assert.DoesNotContain("// changed", File.ReadAllText(diff.BasePath));

                // The caret goes to the first change the quick diff knows: let it know Foo.cs's changes first, as it
                // does for a file that has been open before.
                vs.OpenDocument(Foo);
                Until(() => vs.Editor.Find(Foo).Markers.Length > 0, "the quick diff of Foo.cs");
                vs.OpenDocument(Bar);
                vs.PendingChanges.Select(Bar);
                vs.Exec(Commands.PendingChangesToolbarNextFile, null);
                Until(() => vs.GetActiveDocumentFrame()?.GetDocumentName() == Foo, "Foo.cs opened");
                Until(() => vs.Editor.Find(Foo).CaretLine == 5, "the caret on the change");
            });
        }

        // Revert folder properties only, from Pending Changes (confirmed): the folder's property change goes.
        public void PendingChangesRevertFolderProperties()
        {
            WorkerFixture.Svn("propset", "svn:ignore", "*.log", App);
            File.AppendAllText(Foo, "// changed\n");
            InVs((vs, output) =>
            {
                Until(() => vs.PendingChanges.Items.Any(i => i.FullPath == App), "App in Pending Changes");
                vs.PendingChanges.Select(App);
                Click("OK");
                vs.Exec(Commands.PendingChangesRevertProperties, null);
            });
            Assert.Equal("", Status(App));
            Assert.StartsWith("M", Status(Foo));
        }

        // Show unversioned files in Pending Changes, delete an unversioned one (to the trash).
        public void PendingChangesShowUnversionedAndDelete()
        {
            File.WriteAllText(Baz, "class Baz {}\n");
            new PriveLix.Core.OptionsAccessor().SetShowUnversionedFilesInPendingChanges(false);
            InVs((vs, output) =>
            {
                Until(() => vs.GetPathStatus(Foo) == PathStatus.Green, "the status of Foo.cs");
                Assert.DoesNotContain(vs.PendingChanges.Items, i => i.FullPath == Baz);
                vs.Exec(Commands.PendingChangesShowUnversioned, null);
                Until(() => vs.PendingChanges.Items.Any(i => i.FullPath == Baz), "Baz.cs in Pending Changes");
                vs.PendingChanges.Select(Baz);
                vs.Exec(Commands.PendingChangesDelete, null);
                Until(() => !vs.PendingChanges.Items.Any(i => i.FullPath == Baz), "Baz.cs gone from Pending Changes");
                vs.Exec(Commands.PendingChangesShowUnversioned, null);
            });
            Assert.False(File.Exists(Baz));
        }

        // A text conflict on Foo.cs line 3: committed as "theirs" from another working copy, changed here as "mine".
        protected void MakeConflict()
        {
            string other = Path.Combine(Dir, "other");
            WorkerFixture.Svn("checkout", RepoUrl + "/trunk", other);
            string otherFoo = Path.Combine(other, "Demo", "App", "Foo.cs");
            File.WriteAllText(otherFoo, File.ReadAllText(otherFoo).Replace("int a;", "int theirs;"));
            WorkerFixture.Svn("commit", "-m", "theirs", other);
            File.WriteAllText(Foo, File.ReadAllText(Foo).Replace("int a;", "int mine;"));
            WorkerFixture.Svn("update", "--accept", "postpone", Wc);
            Assert.StartsWith("C", Status(Foo));
        }
    }
}
