using System.IO;
using System.Linq;
using PriveLix.VS.Interface;
using VsHost;
using Xunit;

namespace PriveLix.Tests
{
    // The conflict info bar of open documents: the Coordinator's
    // InfoBarStatusSubsystem shows a bar on a conflicted document's window, and its action edits the conflicts.
    public partial class EventJobTests
    {
        [Fact] public void ConflictInfoBarEditsConflicts() { jobs.ConflictInfoBarEditsConflicts(); }
    }

    partial class EventJobs
    {
        // Foo.cs text-conflicted and open in the editor: its window shows the bar; its action opens the merge window;
        // accepted, the file is resolved and the bar goes.
        public void ConflictInfoBarEditsConflicts()
        {
            MakeConflict();
            InVs((vs, output) =>
            {
                Program.Do(vs, new[] { "--doc", Foo }, 0);
                HostInfoBarHost bars = vs.Editor.Find(Foo).InfoBars;
                Until(() => bars.InfoBars.Count == 1, "the conflict info bar of Foo.cs");
                Assert.Equal(ConflictInfoBarKind.Text + ": Foo.cs", bars.InfoBars[0].Text);
                bars.InfoBars[0].Click(null);
                HostMergeWindow window = vs.Diff.MergeWindows.Single();
                Assert.Contains("int theirs;", File.ReadAllText(window.Params.TheirsPath));
                Assert.Contains("int mine;", File.ReadAllText(window.Params.MinePath));
                File.WriteAllText(window.Params.MergedPath, "class Foo\n{\n    int both;\n    int b;\n}\n");
                window.Finish(true);
                Until(() => bars.InfoBars.Count == 0, "the bar gone once resolved");
            });
            Assert.Equal("M       " + Foo, Status(Foo));
        }
    }
}
