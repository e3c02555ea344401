/*
 * Saves all documents, then opens the first target's location through an external command
 * executor. A file is passed with a /select prefix, a directory is passed as it is, and a missing
 * path falls back to the longest existing path, or to a message when there is none. Status and
 * menu text come from VirtualSingleHelper over all targets once the base checks pass.
 */
using System.IO;

using PriveLix.VS.Interface;
using PriveLix.Utils;

namespace PriveLix.Core
{
	public class DiskBrowserCommand : TargettedCommand
	{
		private readonly IExternalCommandExecutor executor;

		public DiskBrowserCommand(CommandContext ctx, ICommandTargetProvider targetProvider, IExternalCommandExecutor executor)
            : base(ctx, targetProvider)
		{
			this.executor = executor;
		}

		public override void Exec()
		{
			// If SaveAll reports failure, nothing is opened.
			if (!Context.VisualStudio.SaveAll())
				return;
			// Only the first target is used, even though multi-selection is allowed.
			string path = TargetProvider.GetTargets()[0].Path;
			if (File.Exists(path))
				RunExplorer(" /select, " + path);
			else if (Directory.Exists(path))
				RunExplorer(path);
			else
			{
				string longestExistingPath = FileUtils.GetLongestExistingPath(path);
				// A null result means no part of the path was found, so the user gets a message
				// instead.
				if (longestExistingPath == null)
				{
					Context.Logger.ShowMessage(string.Format("Path '{0}' not found.", path));
				}
				else
				{
					RunExplorer(longestExistingPath);
				}
			}
		}

		protected void RunExplorer(string arg)
		{
			this.executor.Run(arg);
		}

		protected override bool IsApplicableForTarget(Target target)
		{
			return CommandHelper.IsVersionedTarget(Context, target);
		}

		protected override bool IsMultiSelectionSupported()
		{
			return true;
		}

		public override CommandStatus GetStatus()
		{
			// If the base checks fail, the command is hidden, not disabled.
			if (base.GetStatus() != CommandStatus.Enabled)
				return CommandStatus.Invisible;

			Target[] targets = TargetProvider.GetTargets();
			return VirtualSingleHelper.GetStatus(targets);
		}

		public override string GetText()
		{
			Target[] targets = TargetProvider.GetTargets();
			return VirtualSingleHelper.GetVirtualSingleCommandName(targets, "&Disk-Browser{0}");
		}
	}
}
