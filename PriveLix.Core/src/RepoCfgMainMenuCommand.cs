/*
 * Opens the repository configurator from the main menu. When the first target is versioned, the
 * configurator starts at that target's repository URL; otherwise it starts with no URL.
 */
using System.Windows.Forms;
using PriveLix.VS.Interface;
using ManagedSVN;

namespace PriveLix.Core
{
	public class RepoCfgMainMenuCommand : TargettedCommand
	{
		public RepoCfgMainMenuCommand(CommandContext ctx, ICommandTargetProvider targetProvider) : base(ctx, targetProvider) {}

		public override void Exec()
		{
			IWin32Window mainWinHandle = Context.VisualStudio.GetMainWindow();
			RepoCfgController controller = new RepoCfgController(Context.RepositoryConfigurator, new MessageBoxExecutor(mainWinHandle));
			Target[] targets = TargetProvider.GetTargets();
		
			// An empty selection or an unversioned first target starts the configurator without a
			// URL.
			if (targets.Length == 0 || (!CommandHelper.IsVersionedTarget(Context, targets[0])))
			{
				controller.StartConfigurator();
			}
			else
			{
				using (Client client = new Client())
				{
					string reposUrl = client.GetURL(targets[0].Path);
					controller.StartConfigurator(reposUrl);
				}
			}
		}

		public override CommandStatus GetStatus()
		{
			// The command is enabled only when the configurator is installed, whatever the
			// selection.
			if (!Context.RepositoryConfigurator.IsInstalled)
			{
				return CommandStatus.Disabled;
			}

			return CommandStatus.Enabled;
		}

		protected override bool IsApplicableForTarget(Target target)
		{
			return true;
		}

		/// <summary>
		/// Multi-selection is refused, so only targets[0] is ever used.
		/// </summary>
		protected override bool IsMultiSelectionSupported()
		{
			return false;
		}
	}
}
