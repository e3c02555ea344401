/*
 * Main-menu form of the disk browser, always enabled and applicable to any target: with a solution
 * open it opens the first target's location as the base command does, otherwise it passes the
 * IDE's projects directory to the executor.
 */
using PriveLix.VS.Interface;
using PriveLix.Utils;

namespace PriveLix.Core
{
	public class DiskBrowserMainMenuCommand : DiskBrowserCommand
	{
        public DiskBrowserMainMenuCommand(CommandContext ctx, ICommandTargetProvider targetProvider, IExternalCommandExecutor executor)
            : base(ctx, targetProvider, executor)
		{
		}

		public override void Exec()
		{
			if (Context.VisualStudio.IsSolutionOpen())
				base.Exec();
			else
				RunExplorer(Context.VisualStudio.GetProjectsDirectory());
		}

		public override CommandStatus GetStatus()
		{
			return CommandStatus.Enabled;
		}

		protected override bool IsApplicableForTarget(Target target)
		{
			return true;
		}
	}
}
