/*
 * Runs the add-solution wizard after saving all open documents, and enables itself only when the
 * base check passes and the working-copy root is unversioned. Exec creates the wizard and its
 * controller in nested using blocks so both are disposed, runs the controller, then restarts the
 * coordinator's subsystems.
 */
using System;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	public class AddSolutionCommand : VisualStudioCommand
	{
		public AddSolutionCommand(CommandContext ctx) : base(ctx)
		{}

		public override void Exec()
		{

			// A failed or cancelled save ends the command before any wizard appears.
			if ( !Context.VisualStudio.SaveAll() )
				return;
			using ( AddSolutionWizard addSolutionWizard = new AddSolutionWizard() )
			{
				IThreadSwitcher threadSwitcher = new UIThreadSwitcher(addSolutionWizard);
				using ( AddSolutionController controller = new AddSolutionController(
							Context.OptionsAccessor, Context, addSolutionWizard,
							Context.IgnoresProvider, threadSwitcher, Context.VisualStudio.GetMainWindow()) )
				{
					controller.Exec();
				}
			}
			Context.Coordinator.RestartSubsystems();
		}

		public override PriveLix.VS.Interface.CommandStatus GetStatus()
		{
			if (base.GetStatus() != CommandStatus.Enabled)
			{
				return CommandStatus.Disabled;
			}

			switch (Context.Coordinator.WcRootPathState)
			{
				case WcPathState.Versioned:
				case WcPathState.UpgradeRequired:
				case WcPathState.CleanupRequired:
					return CommandStatus.Disabled;
				case WcPathState.Unversioned:
					return CommandStatus.Enabled;
				default:
					// Any other state throws instead of picking a status.
					throw new Exception("Unknown wc root path state");
			}		
		}
	} // class AddSolutionCommand
}
