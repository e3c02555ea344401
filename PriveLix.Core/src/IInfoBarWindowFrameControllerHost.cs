namespace PriveLix.Core
{
	/// <summary>
	/// What an InfoBarWindowFrameController asks of the subsystem that attached it (InfoBarStatusSubsystem).
	/// </summary>
	public interface IInfoBarWindowFrameControllerHost
	{
		void NotifyControllerFinished(InfoBarWindowFrameController controller);
		NodeStatus GetNodeStatus(string path);
		void EditConflicts(string path);
	}
}
