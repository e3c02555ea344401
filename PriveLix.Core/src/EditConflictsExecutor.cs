
/*
 * Runs the edit-conflicts command for one path by wrapping the path in a single-target provider,
 * then building and executing a fresh EditConflictsCommand with the shared command context and
 * internal merge executor.
 */
namespace PriveLix.Core
{
	internal class EditConflictsExecutor : IEditConflictsExecutor
	{
		private readonly CommandContext commandContext;
		private readonly IInternalMergeCommandExecutor internalMergeExecutor;

		public EditConflictsExecutor(CommandContext commandContext, IInternalMergeCommandExecutor internalMergeExecutor)
		{
			this.commandContext = commandContext;
			this.internalMergeExecutor = internalMergeExecutor;
		}

		public void EditConflicts(string path)
		{
			ICommandTargetProvider targetProvider = new ParticularTargetsProvider(new [] {path});
			EditConflictsCommand command = new EditConflictsCommand(commandContext, targetProvider, internalMergeExecutor);
			command.Exec();
		}
	}
}
