using System;
using System.IO;
using System.Threading;
using PriveLix.Core;
using PriveLix.Subversion;
using PriveLix.VS.Interface;
using PriveLix.VS.UI;
using VsHost;
using Xunit;

namespace PriveLix.Tests
{
    // Commit one changed block (Quick Diff Commit, 0xA1A). Its panel is a WPF view, which does not run here;
    // the parts under it do: the command offered on a block of the program's quick diff, the text to commit built
    // from the markers (QuickDiffUtils over the locked editor buffer, as QuickDiffController.CommitSelection builds
    // it), and the worker's partial commit of that text.
    public partial class EventJobTests
    {
        [Fact] public void CommitThisBlockCommitsOnlyTheBlockUnderTheCaret() { jobs.CommitThisBlockCommitsOnlyTheBlockUnderTheCaret(); }
    }

    partial class EventJobs
    {
        // Foo.cs gets a changed, a deleted and an added block; with the caret on the deletion, only the deletion is
        // committed: the changed line and the added line go back to their committed text in what is committed,
        // and the working file keeps all three changes.
        public void CommitThisBlockCommitsOnlyTheBlockUnderTheCaret()
        {
            string edited = null;
            InVs((vs, output) =>
            {
                HostTextBuffer buffer = vs.Editor.Open(Foo);
                buffer.ReplaceLines(0, 1, "class Foo2\n");
                buffer.ReplaceLines(2, 3, "");
                buffer.ReplaceLines(3, 3, "    int c;\n");
                buffer.Save();
                edited = buffer.Text;
                Until(() => buffer.Markers.Length == 3, "three quick diff markers");

                buffer.CaretLine = 1;
                Assert.Equal(CommandStatus.Invisible, vs.QueryCommandStatus(Commands.QuickDiffCommit));
                buffer.CaretLine = 2;
                Assert.Equal(CommandStatus.Enabled, vs.QueryCommandStatus(Commands.QuickDiffCommit));
                Assert.Equal("Co&mmit This Block...", vs.QueryCommandText(Commands.QuickDiffCommit));

                string contents = Path.Combine(Dir, "contents");
                using (SvnClient client = new SvnClient())
                {
                    File.WriteAllText(contents, QuickDiffUtils.GetModifiedText(buffer.GetCurrentSnapshot(), buffer.Markers,
                        new LineSpan(2, 2), client, client.GetTranslateStringsParams(Foo)));
                    client.PartialCommit(Foo, contents, "only the deletion", CancellationToken.None);
                }
            });
            Assert.Equal("class Foo\n{\n    int b;\n}\n", WorkerFixture.Svn("cat", Foo));
            Assert.Equal(edited, File.ReadAllText(Foo));
        }
    }
}
