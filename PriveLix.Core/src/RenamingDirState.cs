/*
 * Handles messages while a directory at targetPath is being renamed, passing only rename queries
 * and notifications for that path to the executor and returning to the initial state once Misc
 * property-setting brackets close.
 */
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	public class RenamingDirState : AsyncProcGroup
	{
		readonly string targetPath;
		int level;

		public RenamingDirState(FileOperationsController context, string targetPath)
			: base(context)
		{
			this.targetPath = targetPath;
			// Level starts at 1, so Begin(target), End, End takes it 1, 2, 1, 0 and then returns
			// to the initial state.
			level++;
		}

		public override void ProcessMessage(IFileOpMessageProxy msg)
		{
			if (msg.QueryRename != null)
			{
				// Defaults to true; each pair whose source matches targetPath is queried, and the
				// last answer wins.
				msg.QueryRename.Result = true;
				foreach (NodePairWithResult nodePair in msg.QueryRename.Nodes)
					if (FileUtils.ArePathsEqual(nodePair.Source, targetPath))
						msg.QueryRename.Result = Context.Executor.QueryRename(new NodePairWithResult[] { nodePair });
			}
			else if (msg.AfterRename != null)
			{
				foreach (NodePair nodePair in msg.AfterRename.Nodes)
					if (FileUtils.ArePathsEqual(nodePair.Source, targetPath))
						Context.Executor.AfterRename(new NodePair[] { nodePair });
			}
			else if (msg.BeginSetProperty != null && msg.BeginSetProperty.PropertyType == ItemPropertyType.Misc
				&& FileUtils.ArePathsEqual(msg.BeginSetProperty.TargetPath, targetPath))
			{
				level++;
			}
			else if (msg.EndSetProperty != null && msg.EndSetProperty.PropertyType == ItemPropertyType.Misc)
			{
				level--;
				if (level == 0)
				{
					Context.ToInitialState();
				}
			}
			else
			{
				base.ProcessMessage(msg);
			}
		}
	}
}
