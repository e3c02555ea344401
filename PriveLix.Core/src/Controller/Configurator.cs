/*
 * Builds one CommandContext from the Visual Studio, TortoiseSVN client and logger given to the
 * constructor. It then creates each command object and registers it in the supplied
 * CommandsHandler under a numeric id. Registration is grouped by where a command appears:
 * solution, project, folder, item and editor. Every command shares the same context, and only the
 * registration command also receives the Protector. CreateCommands must run before the handler can
 * dispatch any of these ids; what AddCommand does with a repeated id is decided by
 * CommandsHandler.
 */
using TortoiseIntegration;
using VisualStudioIntegration;
using Controller.Commands;

namespace Controller
{
	/// <summary>
	/// Класс загрузки списка команд (CommandsHandler) доступных в PriveLix.
	/// </summary>
	public class Configurator
	{
		/// <summary>
		/// The collaborators are kept as passed, without null checks, and are read only when
		/// CreateCommands runs.
		/// </summary>
		private readonly ITortoiseSVNClient tortoiseSvnClient;
		private readonly IVisualStudio visualStudio;
		private readonly ILogger logger;
		private readonly CommandsHandler commandsHandler;
		private readonly Protector protector;

		public Configurator(ITortoiseSVNClient tortoiseSvnClient, IVisualStudio visualStudio, ILogger logger, CommandsHandler commandsHandler, Protector protector)
		{
			this.tortoiseSvnClient = tortoiseSvnClient;
			this.visualStudio = visualStudio;
			this.logger = logger;
			this.commandsHandler = commandsHandler;
			this.protector = protector;
		}

		/// <summary>
		/// Создание команд PriveLix. 
		/// </summary>
		public void CreateCommands()
		{
			// A single context instance is passed to every command below, so all of them work
			// against the same Visual Studio, client and logger.
			CommandContext ctx = new CommandContext(visualStudio, tortoiseSvnClient, logger);

			//Commands for Solution/Solution Explorer.
			CreateSolutionCommands(ctx);
			CreateProjectCommands(ctx);
			CreateFolderCommands(ctx);
			CreateItemCommands(ctx);

			//Commands for editors (internal and external).
			CreateEditorCommands(ctx);
		}

		private void CreateSolutionCommands(CommandContext ctx)
		{
			// Each number is the id under which the command is registered. Coordinator forwards
			// the CommandId from Visual Studio exec and status events to this handler, so a
			// changed number here must still match the id Visual Studio raises.
			commandsHandler.AddCommand(257, new ShowChangesSolutionCommand(ctx));
			commandsHandler.AddCommand(258, new UpdateSolutionCommand(ctx));
			commandsHandler.AddCommand(259, new CommitSolutionCommand(ctx));
			commandsHandler.AddCommand(263, new CreatePatchSolutionCommand(ctx));
			commandsHandler.AddCommand(264, new ApplyPatchSolutionCommand(ctx));
			commandsHandler.AddCommand(260, new ShowLogSolutionCommand(ctx));
			commandsHandler.AddCommand(261, new DiskBrowserSolutionCommand(ctx));
			commandsHandler.AddCommand(262, new RepoBrowserSolutionCommand(ctx));
			commandsHandler.AddCommand(265, new MergeCommand(ctx));
			commandsHandler.AddCommand(266, new UpdateToRevisionSolutionCommand(ctx));
			commandsHandler.AddCommand(267, new RevertSolutionCommand(ctx));
			commandsHandler.AddCommand(268, new CleanupSolutionCommand(ctx));
			commandsHandler.AddCommand(269, new SetWorkingCopyRootCommand(ctx));
			// The registration command is the only one given the protector, the same instance
			// Coordinator checks in IsRegistered. Coordinator also skips re-running ids 270 and
			// 271 after a user registers from an unregistered state.
			commandsHandler.AddCommand(270, new RegistrationCommand(ctx, protector));
			commandsHandler.AddCommand(271, new AboutCommand(ctx));
			commandsHandler.AddCommand(1536, new QuickMenuCommand(ctx));
		}
		private void CreateProjectCommands(CommandContext ctx)
		{
			commandsHandler.AddCommand(769, new ShowChangesProjectCommand(ctx));
			commandsHandler.AddCommand(772, new ShowLogProjectCommand(ctx));
			commandsHandler.AddCommand(773, new DiskBrowserProjectCommand(ctx));
			commandsHandler.AddCommand(774, new RepoBrowserProjectCommand(ctx));
			commandsHandler.AddCommand(779, new RevertProjectCommand(ctx));
		}
		private void CreateFolderCommands(CommandContext ctx)
		{
			commandsHandler.AddCommand(2305, new ShowChangesFolderCommand(ctx));
			commandsHandler.AddCommand(2308, new ShowLogFolderCommand(ctx));
			commandsHandler.AddCommand(2309, new DiskBrowserFolderCommand(ctx));
			commandsHandler.AddCommand(2310, new RepoBrowserFolderCommand(ctx));
			commandsHandler.AddCommand(2311, new RevertFolderCommand(ctx));
		}
		private void CreateItemCommands(CommandContext ctx)
		{
			commandsHandler.AddCommand(1072, new RenameItemCommand(ctx));
			commandsHandler.AddCommand(1025, new ShowChangesItemCommand(ctx));
			commandsHandler.AddCommand(1028, new ShowLogItemCommand(ctx));
			commandsHandler.AddCommand(1027, new BlameItemCommand(ctx));
			commandsHandler.AddCommand(1029, new DiskBrowserItemCommand(ctx));
			commandsHandler.AddCommand(1030, new RepoBrowserItemCommand(ctx));
			commandsHandler.AddCommand(1033, new LockItemCommand(ctx));
			commandsHandler.AddCommand(1040, new UnLockItemCommand(ctx));
			commandsHandler.AddCommand(1050, new EditConflictsItemCommand(ctx));
			commandsHandler.AddCommand(1035, new RevertItemCommand(ctx));
		}

		private void CreateEditorCommands(CommandContext ctx)
		{
			commandsHandler.AddCommand(1281, new ShowChangesCommand(ctx));
			commandsHandler.AddCommand(1284, new ShowLogCommand(ctx));
			commandsHandler.AddCommand(1283, new BlameCommand(ctx));
			commandsHandler.AddCommand(1285, new DiskBrowserEditorCommand(ctx));
			commandsHandler.AddCommand(1286, new RepoBrowserCommand(ctx));
			commandsHandler.AddCommand(1289, new LockCommand(ctx));
			commandsHandler.AddCommand(1296, new UnLockCommand(ctx));
			commandsHandler.AddCommand(1306, new EditConflictsCommand(ctx));
			commandsHandler.AddCommand(1291, new RevertCommand(ctx));
		}
	}
}
