using PriveLix.VS.UI;
using Xunit;

namespace PriveLix.Tests
{
    // Folder View (Open Folder) context-menu commands, 0xB00 to 0xB15: through VsHost and the Coordinator on the
    // JobTests working copy, the targets coming from the workspace explorer's nodes. Not derived from JobTests, so that
    // its own tests do not run again here.
    [Collection("TortoiseSVN")]
    public class FolderViewTests : System.IDisposable
    {
        readonly FolderViewJobs jobs = new FolderViewJobs();

        public void Dispose() { jobs.Dispose(); }

        [Fact] public void ShowHistoryOfFolderViewNode() { jobs.ShowHistoryOfFolderViewNode(); }
    }

    class FolderViewJobs : JobTests
    {
        // Show History on a Folder View node: a versioned file that no project holds (Demo.sln), so only the workspace
        // explorer's selection names it; TortoiseProc log of it.
        public void ShowHistoryOfFolderViewNode()
        {
            InVs((vs, output) =>
            {
                vs.Select(Sln);
                vs.Exec(Commands.WSEItemShowHistory, null);
                Until(() => Tortoise().Length > 0, "TortoiseProc");
            });
            Assert.Equal(new[] { "TortoiseProc.exe /command:log /path:" + Sln + " /notempfile" }, Tortoise());
        }
    }
}
