/*
 * Connects the internal diff controller as a subsystem: connecting gives it the IDE's diff
 * service, the status provider and the IDE, and disconnecting detaches it.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	public class InternalDiffSubsystem : ISubsystem
	{
		private readonly IInternalDiffController internalDiffController;
		private readonly IStatusProvider statusProvider;
		private readonly IVisualStudio visualStudio;

		public InternalDiffSubsystem(IInternalDiffController internalDiffController, IStatusProvider statusProvider, IVisualStudio visualStudio)
		{
			this.internalDiffController = internalDiffController;
			this.statusProvider = statusProvider;
			this.visualStudio = visualStudio;
		}

		public void ConnectSubsystem(string wcroot)
		{
			// The working-copy root argument is not used.
			internalDiffController.Connect(visualStudio.InternalDiffService, statusProvider, visualStudio);
		}

		public void DisconnectSubsystem(bool keepSolution)
		{
			// keepSolution has no effect here.
			internalDiffController.Disconnect();
		}
	}
}
