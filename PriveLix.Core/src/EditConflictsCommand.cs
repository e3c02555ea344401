/*
 * Handles a single conflicted target. It opens the built-in merge window when that is enabled in
 * the options and the executor can merge the file; otherwise it falls back to the TortoiseSvn
 * conflict editor given to the base class. The menu text names text or property conflicts when
 * only one kind applies.
 */
using ManagedSVN;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	public class EditConflictsCommand : TortoiseSingleCommand
	{
		public EditConflictsCommand(CommandContext ctx, ICommandTargetProvider targetProvider, IInternalMergeCommandExecutor executor)
			: base(ctx.TortoiseSvn.ConflictEditorSync, ctx, targetProvider, false)
		{
			this.executor = executor;
		}

		private readonly IInternalMergeCommandExecutor executor;

		public override void Exec()
		{
			Target[] targets = TargetProvider.GetTargets();
			// Only the first target is used, and its letter case is corrected before the merge
			// check and the merge window see it.
			string filePath = FileNameCaseResolver.CorrectPath(targets[0].Path);
			if (InternalMergeAvailable(filePath))
			{
				executor.OpenMergeWindow(filePath);
			}
			else
			{
				base.Exec();
			}
		}

		public override string GetText()
		{
			Target[] targets = TargetProvider.GetTargets();
			if (targets.Length == 1)
			{
				RawStatus rawStatus = Context.StatusProvider.GetStatus(targets[0].Path).RawStatus;
				if (rawStatus.TextStatus != WcStatusKind.Conflicted && rawStatus.PropStatus == WcStatusKind.Conflicted)
				{
					return "Edit Property Con&flicts";
				}
				if (rawStatus.TextStatus == WcStatusKind.Conflicted && rawStatus.PropStatus != WcStatusKind.Conflicted)
				{
					return "Edit Text Con&flicts";
				}
			}
			// Both kinds of conflict, or more than one target, give the generic text.
			return "Edit Con&flicts";
		}

		private bool InternalMergeAvailable(string filePath)
		{
			return Context.OptionsAccessor.IsInternalMergeEnabled() && executor.IsMergeAvailable(filePath);
		}

		protected override bool IsApplicableForTarget(Target target)
		{
			RawStatus status = Context.StatusProvider.GetStatus(target.Path).RawStatus;
			return (status.TextStatus == WcStatusKind.Conflicted || status.PropStatus == WcStatusKind.Conflicted);
		}
	}
}
