/*
 * Decides when the cleanup command is offered and runs it: the base TortoiseSingleCommand runs the
 * synchronous cleanup action passed to its constructor, and GetStatus adds a check on the
 * working-copy root state. If the root needed cleanup before the run, the coordinator's subsystems
 * are restarted afterwards.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	public class CleanupCommand : TortoiseSingleCommand
	{
		public CleanupCommand(CommandContext ctx, ICommandTargetProvider targetProvider, bool isMainMenu)
			: base(ctx.TortoiseSvn.CleanupSync, ctx, targetProvider, true)
		{
			this.isMainMenu = isMainMenu;
		}

		private readonly bool isMainMenu;

        public override CommandStatus GetStatus()
		{
			if (base.GetStatus() != CommandStatus.Enabled)
				return CommandStatus.Disabled;

            switch (Context.Coordinator.WcRootPathState)
            {
                case WcPathState.Versioned:
                    // A root that is merely versioned offers cleanup only from the main menu; the
                    // other placement stays disabled.
                    return isMainMenu ? CommandStatus.Enabled : CommandStatus.Disabled;

                case WcPathState.CleanupRequired:
                    return CommandStatus.Enabled;
                
                case WcPathState.Unversioned:
                case WcPathState.UpgradeRequired:
                    return CommandStatus.Disabled;

                default:
                    // A WcPathState value with no case here throws instead of getting a status.
                    throw new System.Exception("Unknown wc root path state");
            }
		}

        protected override bool IsApplicableForTarget(Target target)
		{
			return true;
		}

		protected override void ExecTortoise()
		{
			// The state is read before the base call, because the cleanup itself can change it;
			// the restart depends on the state at the start.
			bool refresh = Context.Coordinator.WcRootPathState == WcPathState.CleanupRequired;

			base.ExecTortoise();

			if (refresh)
				Context.Coordinator.RestartSubsystems();
		}
	}
}
