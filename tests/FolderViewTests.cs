using PriveLix.VS.UI;
using Xunit;

namespace PriveLix.Tests
{
    // Folder View (Open Folder) context-menu commands, 0xB00 to 0xB15: through VsHost and the Coordinator on the
    // JobTests working copy, the targets coming from the workspace explorer's nodes (one of the EventJobTests).
    public partial class EventJobTests
    {
        [Fact] public void ShowHistoryOfFolderViewNode() { jobs.ShowHistoryOfFolderViewNode(); }
    }

    partial class EventJobs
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
