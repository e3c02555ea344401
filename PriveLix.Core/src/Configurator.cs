/*
 * Builds the PriveLix command objects and registers each with the shared CommandsHandler under an
 * id from Commands. The commands are grouped by where they appear: main menu, solution node,
 * selected items, workspace explorer, editor and pending changes window. The constructor only
 * stores collaborators. CreateCommands then builds one CommandContext, creates the
 * EditConflictsExecutor and runs the six registration methods. Each method picks an
 * ICommandTargetProvider that decides what its commands act on, so the same command class recurs
 * in several groups with a different provider. CreateCommands can run only once per
 * CommandsHandler, because re-adding an id already in its table throws.
 */
using System.Diagnostics;
using PriveLix.TSVN;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using PriveLix.VS.UI;

namespace PriveLix.Core
{
    /// <summary>
    /// Keeps no state beyond the injected collaborators and the EditConflictsExecutor created in
    /// CreateCommands.
    /// </summary>
    public class Configurator
	{
		/// <summary>
		/// These readonly collaborators are passed on to the commands built below and are fixed
		/// once the constructor returns.
		/// </summary>
		private readonly ITortoiseSvnClient tortoiseSvnClient;
		private readonly IVisualStudio visualStudio;
		private readonly IShowMessageLogger logger;
		private readonly CommandsHandler commandsHandler;
		private readonly Protector protector;
		private readonly ICoordinator coordinator;
		private readonly IStatusProvider statusProvider;
		private readonly IWcRootControl wcRootControl;
		private readonly IIgnoresProvider ignoresProvider;
		private readonly IQuickDiffCommandExecutor quickDiffExecutor;
		private readonly IInternalDiffCommandExecutor internalDiffExecutor;
		private readonly IInternalMergeCommandExecutor internalMergeExecutor;
		private readonly IInternalDiffController internalDiffController;
		private readonly IPendingChangesCommandExecutor pendingChangesExecutor;
        private readonly IPendingChangesController pendingChangesController;
		private readonly IExternalCommandExecutor externalCommandExecutor;
		private readonly IOptionsAccessor optionsAccessor;
		private readonly IRepositoryConfigurator repositoryConfigurator;

		/// <summary>
		/// Arguments are stored as given; no command or context exists until CreateCommands is
		/// called.
		/// </summary>
		public Configurator(ITortoiseSvnClient tortoiseSvnClient, IVisualStudio visualStudio, IShowMessageLogger logger,
			CommandsHandler commandsHandler, Protector protector, ICoordinator coordinator,
			IStatusProvider statusProvider, IWcRootControl wcRootControl, IIgnoresProvider ignoresProvider,
			IQuickDiffCommandExecutor quickDiffExecutor, IInternalDiffCommandExecutor internalDiffExecutor,
			IInternalDiffController internalDiffController, IInternalMergeCommandExecutor internalMergeExecutor,
			IPendingChangesCommandExecutor pendingChangesExecutor, IPendingChangesController pendingChangesController,
			IExternalCommandExecutor externalCommandExecutor, IOptionsAccessor optionsAccessor,
			IRepositoryConfigurator repositoryConfigurator)
		{
			this.tortoiseSvnClient = tortoiseSvnClient;
			this.visualStudio = visualStudio;
			this.logger = logger;
			this.commandsHandler = commandsHandler;
			this.protector = protector;
			this.coordinator = coordinator;
			this.statusProvider = statusProvider;
			this.wcRootControl = wcRootControl;
			this.ignoresProvider = ignoresProvider;
			this.quickDiffExecutor = quickDiffExecutor;
			this.internalDiffExecutor = internalDiffExecutor;
			this.internalDiffController = internalDiffController;
			this.internalMergeExecutor = internalMergeExecutor;
			this.pendingChangesExecutor = pendingChangesExecutor;
			this.externalCommandExecutor = externalCommandExecutor;
			this.optionsAccessor = optionsAccessor;
			this.pendingChangesController = pendingChangesController;
			this.repositoryConfigurator = repositoryConfigurator;
		}

		/// <summary>
		/// Stays null until CreateCommands runs. It is built from the same context and the same
		/// merge executor that every EditConflictsCommand below receives.
		/// </summary>
		public IEditConflictsExecutor EditConflictsExecutor { get; private set; }

		public void CreateCommands()
		{
			// This single context object is handed to every command created in this call.
			// QuickDiffCommandExecutor and ThreadHelper are not constructor arguments, so they are
			// filled in by the initializer before any command can see the context.
			CommandContext ctx = new CommandContext(visualStudio, tortoiseSvnClient, logger, coordinator, statusProvider,
			                                        wcRootControl, protector, ignoresProvider, optionsAccessor, internalDiffController,
			                                        internalDiffExecutor, repositoryConfigurator)
			{
				QuickDiffCommandExecutor = quickDiffExecutor,
				// The newer commands' view models (GetSolutionCommand, Quick Commit) reach the main thread through it.
				ThreadHelper = new ModalOperationSite.MainThreadHelper(new Microsoft.VisualStudio.Threading.JoinableTaskContext())
			};

			// Created before any registration, so the property is already set when the command
			// groups are built.
			EditConflictsExecutor = new EditConflictsExecutor(ctx, internalMergeExecutor);

			// Each method adds its own ids. Because Hashtable.Add rejects duplicates, an id used
			// in two groups would make the later group throw, leaving that group's remaining
			// commands and all later groups unregistered.
			CreateMainMenuCommands(ctx);
			CreateSolutionCommands(ctx);
			CreateItemCommands(ctx);
			CreateWorkspaceExplorerCommands(ctx);
			CreateEditorCommands(ctx);
			CreatePendingChangesCommands(ctx);
		}
		

		private void CreateMainMenuCommands(CommandContext ctx)
		{
			// Main-menu commands work on the solution-level target, so this one provider instance
			// is shared by every main-menu command that takes a provider.
			ICommandTargetProvider targetProviderByWorkingCopyRoot = new SolutionCommandTargetProvider(ctx);

			// Show Changes also receives the internal diff executor, as it does in every other
			// group.
			commandsHandler.AddCommand(Commands.MainMenuShowChanges, new ShowChangesCommand(ctx, targetProviderByWorkingCopyRoot, internalDiffExecutor));
			commandsHandler.AddCommand(Commands.MainMenuUpdate, new UpdateCommand(ctx, targetProviderByWorkingCopyRoot));
			commandsHandler.AddCommand(Commands.MainMenuCommit, new CommitCommand(ctx, targetProviderByWorkingCopyRoot));
			commandsHandler.AddCommand(Commands.MainMenuCreatePatch, new CreatePatchCommand(ctx, targetProviderByWorkingCopyRoot));
			commandsHandler.AddCommand(Commands.MainMenuApplyPatch, new ApplyPatchCommand(ctx, targetProviderByWorkingCopyRoot));
			commandsHandler.AddCommand(Commands.MainMenuShowHistory, new ShowLogCommand(ctx, targetProviderByWorkingCopyRoot));

			// MainMenuReleaseLock and StatusBarReleaseLock get two separate ReleaseLockCommand
			// instances that share this provider. Both ids act on the same target but keep no
			// common per-command state.
			commandsHandler.AddCommand( Commands.MainMenuReleaseLock, new ReleaseLockCommand(ctx, targetProviderByWorkingCopyRoot) );

			// The main menu uses dedicated DiskBrowser, RepoBrowser and RepoCfg main-menu classes
			// instead of the ones used in the context groups. Each OpenWebInterface registration
			// gets its own new OpenWebInterfaceExecutor.
			commandsHandler.AddCommand(Commands.MainMenuDiskBrowser, new DiskBrowserMainMenuCommand(ctx, targetProviderByWorkingCopyRoot, externalCommandExecutor));
			commandsHandler.AddCommand(Commands.MainMenuRepoBrowser, new RepoBrowserMainMenuCommand(ctx, targetProviderByWorkingCopyRoot));
			commandsHandler.AddCommand(Commands.MainMenuRepoCfg, new RepoCfgMainMenuCommand(ctx, targetProviderByWorkingCopyRoot));
			commandsHandler.AddCommand(Commands.MainMenuOpenWebInterface, new OpenWebInterfaceRootCommand(ctx, targetProviderByWorkingCopyRoot, new OpenWebInterfaceExecutor()));
			commandsHandler.AddCommand(Commands.MainMenuProperties, new PropertiesCommand(ctx, targetProviderByWorkingCopyRoot));

			commandsHandler.AddCommand(Commands.Branch, new BranchCommmand(ctx, targetProviderByWorkingCopyRoot));
			commandsHandler.AddCommand(Commands.Switch, new SwitchCommand(ctx, targetProviderByWorkingCopyRoot));

		    // AddSolution and AddSolutionInAddToScc are two instances of the same class. The two
		    // ids behave alike but do not share an object.
		    commandsHandler.AddCommand(Commands.AddSolution, new AddSolutionCommand(ctx));
		    commandsHandler.AddCommand(Commands.AddSolutionInAddToScc, new AddSolutionCommand(ctx));
            // GetSolution is bound to OpenSolutionCommand, while FileMenuGetSolution is bound to
            // GetSolutionCommand; the two ids lead to different classes.
            commandsHandler.AddCommand( Commands.GetSolution, new OpenSolutionCommand(ctx) );
			commandsHandler.AddCommand(Commands.FileMenuGetSolution, new GetSolutionCommand(ctx));

			// This and the commands registered from OptionsCommand to ReportProblemCommand take
			// only the context, so they do not depend on any selection or target provider.
			commandsHandler.AddCommand(Commands.UpgradeWcFormat, new UpgradeWcCommand(ctx));

			commandsHandler.AddCommand(Commands.MainMenuMerge, new MergeCommand(ctx, targetProviderByWorkingCopyRoot));
			commandsHandler.AddCommand(Commands.MainMenuUpdateToRevision, new UpdateToRevisionCommand(ctx, targetProviderByWorkingCopyRoot));
            commandsHandler.AddCommand(Commands.MainMenuRevertChanges, new RevertCommand(ctx, targetProviderByWorkingCopyRoot));
			// The third argument is true here, while the solution context menu's CleanupCommand is
			// built with false, so the two cleanup entries are configured differently.
			commandsHandler.AddCommand( Commands.CleanupWorkingCopy, new CleanupCommand( ctx, targetProviderByWorkingCopyRoot, true ) );
			commandsHandler.AddCommand(Commands.ConfigureDirectories, new SetWorkingCopyRootCommand(ctx));
			commandsHandler.AddCommand(Commands.Options, new OptionsCommand(ctx));
			commandsHandler.AddCommand(Commands.Registration, new RegistrationCommand(ctx));
			commandsHandler.AddCommand(Commands.AboutPriveLix, new AboutCommand(ctx));
			commandsHandler.AddCommand(Commands.OnlineHelp, new OnlineHelpCommand(ctx));
			commandsHandler.AddCommand(Commands.ReportProblem, new ReportProblemCommand(ctx));

			commandsHandler.AddCommand(Commands.OpenMainMenu, new OpenMainMenuCommand(ctx));
			commandsHandler.AddCommand(Commands.PendingChanges, new PendingChangesCommand(ctx));
			commandsHandler.AddCommand(Commands.RefreshStatus, new RefreshStatusCommand(ctx));

			// One WCRootComboCommand serves both combobox ids: AddCombobox registers a text
			// handler under WCRootCombo and a list handler under WCRootComboGetList.
			commandsHandler.AddCombobox(Commands.WCRootCombo, Commands.WCRootComboGetList, new WCRootComboCommand(ctx));

			commandsHandler.AddCommand(Commands.StatusBarReleaseLock, new ReleaseLockCommand(ctx, targetProviderByWorkingCopyRoot));
		}

		private void CreateSolutionCommands(CommandContext ctx)
		{
            // This is a second SolutionCommandTargetProvider, separate from the main-menu
            // instance, shared only by the solution-node commands below.
            var solutionCommandTargetProvider = new SolutionCommandTargetProvider(ctx);

			// Every solution-node command is wrapped in HideWhenDisabledCommandProxy, unlike the
			// main-menu commands built on the same kind of provider.
			commandsHandler.AddCommand(Commands.SolutionShowChanges, new HideWhenDisabledCommandProxy(
				new ShowChangesCommand(ctx, solutionCommandTargetProvider, internalDiffExecutor)));

			commandsHandler.AddCommand(Commands.SolutionUpdate, new HideWhenDisabledCommandProxy(
				new UpdateCommand(ctx, solutionCommandTargetProvider)));
			commandsHandler.AddCommand(Commands.SolutionCommit, new HideWhenDisabledCommandProxy(
				new CommitCommand(ctx, solutionCommandTargetProvider)));

			commandsHandler.AddCommand(Commands.SolutionCreatePatch, new HideWhenDisabledCommandProxy(
				new CreatePatchCommand(ctx, solutionCommandTargetProvider)));
			commandsHandler.AddCommand(Commands.SolutionApplyPatch, new HideWhenDisabledCommandProxy(
				new ApplyPatchCommand(ctx, solutionCommandTargetProvider)));

            commandsHandler.AddCommand(Commands.SolutionGetLock, new HideWhenDisabledCommandProxy(
                new LockCommand(ctx, solutionCommandTargetProvider)));
            commandsHandler.AddCommand(Commands.SolutionReleaseLock, new HideWhenDisabledCommandProxy(
				new ReleaseLockCommand(ctx, solutionCommandTargetProvider)));

			commandsHandler.AddCommand(Commands.SolutionShowHistory, new HideWhenDisabledCommandProxy(
				new ShowLogCommand(ctx, solutionCommandTargetProvider)));

			commandsHandler.AddCommand(Commands.SolutionDiskBrowser, new HideWhenDisabledCommandProxy(
				new DiskBrowserCommand(ctx, solutionCommandTargetProvider, externalCommandExecutor)));
			commandsHandler.AddCommand(Commands.SolutionRepoBrowser, new HideWhenDisabledCommandProxy(
				new RepoBrowserCommand(ctx, solutionCommandTargetProvider)));
			commandsHandler.AddCommand(Commands.SolutionRepoCfg, new HideWhenDisabledCommandProxy(
				new RepoCfgCommand(ctx, solutionCommandTargetProvider)));
			commandsHandler.AddCommand(Commands.SolutionOpenWebInterface, new HideWhenDisabledCommandProxy(
				new OpenWebInterfaceCommand(ctx, solutionCommandTargetProvider, new OpenWebInterfaceExecutor())));

			// These three context entries reuse the main-menu classes AddSolution, UpgradeWc and
			// Cleanup, each as a new instance inside the proxy.
			commandsHandler.AddCommand(Commands.ContextAddSolution, new HideWhenDisabledCommandProxy(
				new AddSolutionCommand(ctx)));

			commandsHandler.AddCommand(Commands.ContextUpgradeWcFormat, new HideWhenDisabledCommandProxy(
				new UpgradeWcCommand(ctx)));

			commandsHandler.AddCommand(Commands.ContextCleanup, new HideWhenDisabledCommandProxy(
				new CleanupCommand(ctx, solutionCommandTargetProvider, false)));

			commandsHandler.AddCommand(Commands.SolutionMerge, new HideWhenDisabledCommandProxy(
				new MergeCommand(ctx, solutionCommandTargetProvider)));
			commandsHandler.AddCommand(Commands.SolutionUpdateToRevision, new HideWhenDisabledCommandProxy(
				new UpdateToRevisionCommand(ctx, solutionCommandTargetProvider)));
            commandsHandler.AddCommand(Commands.SolutionRevertChanges, new HideWhenDisabledCommandProxy(
                new RevertCommand(ctx, solutionCommandTargetProvider)));
            commandsHandler.AddCommand(Commands.SolutionProperties, new HideWhenDisabledCommandProxy(
                new PropertiesCommand(ctx, solutionCommandTargetProvider)));
		}

		private void CreateItemCommands(CommandContext ctx)
		{
			// One provider instance serves every item command registered below.
			SelectedItemCommandTargetProvider provider = new SelectedItemCommandTargetProvider(ctx);

			// The provider learns of selection changes through this subscription to the Visual
			// Studio SelectionChanged event.
			ctx.VisualStudio.SelectionChanged += provider.OnSelectionChanged;

			commandsHandler.AddCommand(Commands.ItemUpdate, new UpdateCommand(ctx, provider));
			commandsHandler.AddCommand(Commands.ItemCommit, new CommitCommand(ctx, provider));
			commandsHandler.AddCommand(Commands.ItemShowChanges, new ShowChangesCommand(ctx, provider, internalDiffExecutor));
			commandsHandler.AddCommand(Commands.ItemShowHistory, new ShowLogCommand(ctx, provider));
			commandsHandler.AddCommand(Commands.ItemBlame, new BlameCommand(ctx, provider));

			commandsHandler.AddCommand(Commands.ItemDiskBrowser, new DiskBrowserCommand(ctx, provider, externalCommandExecutor));
			commandsHandler.AddCommand(Commands.ItemRepoBrowser, new RepoBrowserCommand(ctx, provider));
			commandsHandler.AddCommand(Commands.ItemRepoCfg, new RepoCfgCommand(ctx, provider));
			commandsHandler.AddCommand(Commands.ItemOpenWebInterface, new OpenWebInterfaceCommand(ctx, provider, new OpenWebInterfaceExecutor()));

			
			commandsHandler.AddCommand(Commands.ItemGetLock, new LockCommand(ctx, provider));
			commandsHandler.AddCommand(Commands.ItemReleaseLock, new ReleaseLockCommand(ctx, provider));

			commandsHandler.AddCommand(Commands.ItemMerge, new MergeCommand(ctx, provider));
			commandsHandler.AddCommand(Commands.ItemUpdateToRevision, new UpdateToRevisionCommand(ctx, provider));
            // The Solution Explorer Add entry uses AddItemsFromSolutionExplorerCommand and is the
            // only item command given the ignores provider.
            commandsHandler.AddCommand(Commands.ItemAdd, new AddItemsFromSolutionExplorerCommand(ctx, provider, ignoresProvider));
			commandsHandler.AddCommand(Commands.ItemExclude, new ExcludeCommand(ctx, provider));
			// Edit Conflicts gets the same merge executor as the EditConflictsExecutor created in
			// CreateCommands.
			commandsHandler.AddCommand(Commands.ItemEditConflicts, new EditConflictsCommand(ctx, provider, internalMergeExecutor));
			commandsHandler.AddCommand(Commands.ItemResolved, new ResolvedCommand(ctx, provider));
            commandsHandler.AddCommand(Commands.ItemRevert, new RevertCommand(ctx, provider));

            commandsHandler.AddCommand(Commands.ItemProperties, new PropertiesCommand(ctx, provider));
		}

		private void CreateWorkspaceExplorerCommands(CommandContext ctx)
		{
			// This provider is built from the context's WorkspaceExplorer, not from the context
			// itself, so these commands target that view's nodes.
			ICommandTargetProvider provider = new WorkspaceExplorerCommandTargetProvider(ctx.WorkspaceExplorer);

			// These entries mirror the item commands under WSE ids with the same classes, except
			// for Add and the wrapped Upgrade entry.
			commandsHandler.AddCommand(Commands.WSEItemUpdate, new UpdateCommand(ctx, provider));
			commandsHandler.AddCommand(Commands.WSEItemCommit, new CommitCommand(ctx, provider));
			commandsHandler.AddCommand(Commands.WSEItemShowChanges, new ShowChangesCommand(ctx, provider, internalDiffExecutor));
			commandsHandler.AddCommand(Commands.WSEItemShowHistory, new ShowLogCommand(ctx, provider));
			commandsHandler.AddCommand(Commands.WSEItemBlame, new BlameCommand(ctx, provider));

			commandsHandler.AddCommand(Commands.WSEItemDiskBrowser, new DiskBrowserCommand(ctx, provider, externalCommandExecutor));
			commandsHandler.AddCommand(Commands.WSEItemRepoBrowser, new RepoBrowserCommand(ctx, provider));
			commandsHandler.AddCommand(Commands.WSEItemRepoCfg, new RepoCfgCommand(ctx, provider));
			commandsHandler.AddCommand(Commands.WSEItemOpenWebInterface, new OpenWebInterfaceCommand(ctx, provider, new OpenWebInterfaceExecutor()));

			commandsHandler.AddCommand(Commands.WSEItemGetLock, new LockCommand(ctx, provider));
			commandsHandler.AddCommand(Commands.WSEItemReleaseLock, new ReleaseLockCommand(ctx, provider));

			commandsHandler.AddCommand(Commands.WSEItemMerge, new MergeCommand(ctx, provider));
			commandsHandler.AddCommand(Commands.WSEItemUpdateToRevision, new UpdateToRevisionCommand(ctx, provider));
			// AddItemsFromSolutionExplorerCommand reads Solution Explorer's selection; Folder View's nodes are the provider's targets.
			commandsHandler.AddCommand(Commands.WSEItemAdd, new AddItemsCommand(ctx, provider));
			commandsHandler.AddCommand(Commands.WSEItemExclude, new ExcludeCommand(ctx, provider));
			commandsHandler.AddCommand(Commands.WSEItemEditConflicts, new EditConflictsCommand(ctx, provider, internalMergeExecutor));
			commandsHandler.AddCommand(Commands.WSEItemResolved, new ResolvedCommand(ctx, provider));
			commandsHandler.AddCommand(Commands.WSEItemRevert, new RevertCommand(ctx, provider));

			commandsHandler.AddCommand(Commands.WSEItemProperties, new PropertiesCommand(ctx, provider));

			// This is the only command in the workspace explorer group wrapped in
			// HideWhenDisabledCommandProxy.
			commandsHandler.AddCommand(Commands.WSEContextUpgradeWcFormat, new HideWhenDisabledCommandProxy(
				new UpgradeWcCommand(ctx)));
		}

        private void CreatePendingChangesCommands(CommandContext ctx)
        {
            // Targets come from the pending changes controller, so these commands act on the rows
            // of that window, not on the solution selection.
            ICommandTargetProvider targetProvider = new PendingChangesCommandTargetProvider(pendingChangesController);

            // Commands from Open down to Resolved are the context menu of the pending changes
            // window, all sharing the one provider.
            commandsHandler.AddCommand(Commands.PendingChangesOpen, new OpenCommand(ctx, targetProvider));
			commandsHandler.AddCommand(Commands.PendingChangesUpdate, new UpdateCommand(ctx, targetProvider));
			commandsHandler.AddCommand(Commands.PendingChangesCommit, new CommitCommand(ctx, targetProvider));
			commandsHandler.AddCommand(Commands.PendingChangesShowChanges, new ShowChangesCommand(ctx, targetProvider, internalDiffExecutor));
            commandsHandler.AddCommand(Commands.PendingChangesViewInSolutionExplorer, new ViewInSolutionExplorerCommand(ctx, targetProvider));
            commandsHandler.AddCommand(Commands.PendingChangesShowHistory, new ShowLogCommand(ctx, targetProvider));
            commandsHandler.AddCommand(Commands.PendingChangesBlame, new BlameCommand(ctx, targetProvider));

            // Disk Browser uses a pending-changes-specific class here instead of
            // DiskBrowserCommand.
            commandsHandler.AddCommand(Commands.PendingChangesDiskBrowser, new PendingChangesDiskBrowserCommand(ctx, targetProvider, externalCommandExecutor));
			commandsHandler.AddCommand(Commands.PendingChangesRepoBrowser, new RepoBrowserCommand(ctx, targetProvider));
			commandsHandler.AddCommand(Commands.PendingChangesRepoCfg, new RepoCfgCommand(ctx, targetProvider));
			commandsHandler.AddCommand(Commands.PendingChangesOpenWebInterface, new OpenWebInterfaceCommand(ctx, targetProvider, new OpenWebInterfaceExecutor()));

			commandsHandler.AddCommand(Commands.PendingChangesGetLock, new LockCommand(ctx, targetProvider));
			commandsHandler.AddCommand(Commands.PendingChangesReleaseLock, new ReleaseLockCommand(ctx, targetProvider));

			commandsHandler.AddCommand(Commands.PendingChangesMerge, new MergeCommand(ctx, targetProvider));
			commandsHandler.AddCommand(Commands.PendingChangesUpdateToRevision, new UpdateToRevisionCommand(ctx, targetProvider));
            commandsHandler.AddCommand(Commands.PendingChangesAdd, new AddItemsCommand(ctx, targetProvider));
			commandsHandler.AddCommand(Commands.PendingChangesExclude, new ExcludeCommand(ctx, targetProvider));
			commandsHandler.AddCommand(Commands.PendingChangesEditConflicts, new EditConflictsCommand(ctx, targetProvider, internalMergeExecutor));
			commandsHandler.AddCommand(Commands.PendingChangesResolved, new ResolvedCommand(ctx, targetProvider));
            // Revert and Revert Properties take the controller directly instead of the target
            // provider, unlike the Revert commands in the other groups.
            commandsHandler.AddCommand(Commands.PendingChangesRevert, new PendingChangesRevertCommand(ctx, pendingChangesController));
			commandsHandler.AddCommand(Commands.PendingChangesRevertProperties, new PendingChangesRevertPropertiesCommand(ctx, pendingChangesController));

			commandsHandler.AddCommand(Commands.PendingChangesProperties, new PropertiesCommand(ctx, targetProvider));
			// Branch needs a working-copy root row; Switch any versioned row.
			commandsHandler.AddCommand(Commands.PendingChangesBranch, new BranchCommand(ctx, targetProvider));
			// Switch shares the pending changes provider with Branch above.
			commandsHandler.AddCommand(Commands.PendingChangesSwitch, new SwitchCommand(ctx, targetProvider));
			// DeleteUnversionedItemCommand takes the same provider as the other row commands.
			commandsHandler.AddCommand(Commands.PendingChangesDelete, new DeleteUnversionedItemCommand(ctx, targetProvider));
            // This is the only command in this group wrapped in HideWhenDisabledCommandProxy.
            commandsHandler.AddCommand(Commands.PendingChangesAddToIgnoreList, new HideWhenDisabledCommandProxy(new AddToIgnoreListCommand(ctx, targetProvider)));

			// The primary and secondary actions use the same class and differ only in the boolean,
			// true here and false below. Each registration gets its own new OpenCommand and
			// ShowChangesCommand instances plus the options accessor.
			commandsHandler.AddCommand(Commands.PendingChangesPrimaryAction,
				new PendingChangesDoubleClickCommand(ctx, targetProvider, true,
					new OpenCommand(ctx, targetProvider),
					new ShowChangesCommand(ctx, targetProvider, internalDiffExecutor),
					optionsAccessor));

			commandsHandler.AddCommand(Commands.PendingChangesSecondaryAction,
				new PendingChangesDoubleClickCommand(ctx, targetProvider, false,
					new OpenCommand(ctx, targetProvider),
					new ShowChangesCommand(ctx, targetProvider, internalDiffExecutor),
					optionsAccessor));

			// Show Unversioned works through the pending changes command executor instead of a
			// target provider.
			commandsHandler.AddCommand(Commands.PendingChangesShowUnversioned, new PendingChangesShowUnversionedFilesCommand(ctx, pendingChangesExecutor));

			// The toolbar Open and Show Changes entries are separate instances from the
			// context-menu ones, though they share the same provider.
			commandsHandler.AddCommand(Commands.PendingChangesToolbarOpen, new OpenCommand(ctx, targetProvider));
			commandsHandler.AddCommand(Commands.PendingChangesToolbarShowChanges, new ShowChangesCommand(ctx, targetProvider, internalDiffExecutor));
			// Previous File and Next File are one class distinguished only by the Kind value, and
			// both use the pending changes executor.
			commandsHandler.AddCommand(Commands.PendingChangesToolbarPreviousFile, new PendingChangesGoToCommand(PendingChangesGoToCommand.Kind.PreviousFile, ctx, pendingChangesExecutor));
			commandsHandler.AddCommand(Commands.PendingChangesToolbarNextFile, new PendingChangesGoToCommand(PendingChangesGoToCommand.Kind.NextFile, ctx, pendingChangesExecutor));
        }

		private void CreateEditorCommands(CommandContext ctx)
		{
			// Editor commands act on the active document; this provider also receives the internal
			// diff controller.
			ICommandTargetProvider targetProvider = new ActiveDocumentCommandTargetProvider(ctx, internalDiffController);

			commandsHandler.AddCommand(Commands.CodeUpdate, new UpdateCommand(ctx, targetProvider));
			commandsHandler.AddCommand(Commands.CodeCommit, new CommitCommand(ctx, targetProvider));

			// Show Changes in the editor uses an active-document class that takes the diff
			// controller in addition to the diff executor.
			commandsHandler.AddCommand(Commands.CodeShowChanges, new ShowChangesActiveDocumentCommand(ctx, targetProvider, 
                                                                        internalDiffExecutor, internalDiffController));

			// Next and previous quick diff markers share one class selected by Kind. Both receive
			// the quick diff executor and the internal diff executor.
			commandsHandler.AddCommand( Commands.QuickDiffNext, new QuickDiffMarkerCommand( QuickDiffMarkerCommand.Kind.NextMarker, ctx, 
                                                                targetProvider, quickDiffExecutor, internalDiffExecutor ) );
			commandsHandler.AddCommand( Commands.QuickDiffPrev, new QuickDiffMarkerCommand( QuickDiffMarkerCommand.Kind.PreviousMarker, ctx, 
                                                                targetProvider, quickDiffExecutor, internalDiffExecutor ) );
            // Quick diff revert and commit both go through the quick diff executor.
            commandsHandler.AddCommand(Commands.QuickDiffRevert, new QuickDiffRevertCommand(ctx, targetProvider, quickDiffExecutor));
            commandsHandler.AddCommand(Commands.QuickDiffCommit, new QuickDiffCommitCommand(ctx, targetProvider, quickDiffExecutor));

            commandsHandler.AddCommand(Commands.CodeShowHistory, new ShowLogCommand(ctx, targetProvider));
			// Blame and Open Web Interface in the editor use active-document classes instead of
			// the versions used by the other groups.
			commandsHandler.AddCommand(Commands.CodeBlame, new BlameActiveDocumentCommand(ctx, targetProvider));
			commandsHandler.AddCommand(Commands.CodeDiskBrowser, new DiskBrowserCommand(ctx, targetProvider, externalCommandExecutor));
			commandsHandler.AddCommand(Commands.CodeRepoBrowser, new RepoBrowserCommand(ctx, targetProvider));
			commandsHandler.AddCommand(Commands.CodeRepoCfg, new RepoCfgCommand(ctx, targetProvider));
			commandsHandler.AddCommand(Commands.CodeOpenWebInterface, new OpenWebInterfaceActiveDocumentCommand(ctx, targetProvider, new OpenWebInterfaceExecutor()));

			commandsHandler.AddCommand(Commands.CodeGetLock, new LockCommand(ctx, targetProvider));
			commandsHandler.AddCommand(Commands.CodeReleaseLock, new ReleaseLockCommand(ctx, targetProvider));

			commandsHandler.AddCommand(Commands.CodeMerge, new MergeCommand(ctx, targetProvider));
			commandsHandler.AddCommand(Commands.CodeUpdateToRevision, new UpdateToRevisionCommand(ctx, targetProvider));
			commandsHandler.AddCommand(Commands.CodeEditConflicts, new EditConflictsCommand(ctx, targetProvider, internalMergeExecutor));
			commandsHandler.AddCommand(Commands.CodeResolved, new ResolvedCommand(ctx, targetProvider));
			// In the editor, Revert is bound to QuickDiffRevertFileCommand with the quick diff
			// executor, not to the RevertCommand used in the other groups.
			commandsHandler.AddCommand(Commands.CodeRevert, new QuickDiffRevertFileCommand(ctx, targetProvider, quickDiffExecutor));
			commandsHandler.AddCommand(Commands.CodeProperties, new PropertiesCommand(ctx, targetProvider));
		}

	}
}
