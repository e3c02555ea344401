/*
 * Immutable bundle of the services that commands read through their Context, built either with
 * every service given or with the shorter constructor that derives several of them.
 */
using System;
using PriveLix.TSVN;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    /// <summary>
    /// As a positional record it has init-only properties for all nineteen services and compares
    /// two contexts member by member.
    /// </summary>
    public record CommandContext(
        IVisualStudio VisualStudio,
        ITortoiseSvnClient TortoiseSvn,
        IShowMessageLogger Logger,
        ICoordinator Coordinator,
        IWCRootInfoProvider WCRootInfoProvider,
        IStatusProvider StatusProvider,
        IWcRootControl WcRootControl,
        IProtector Protector,
        IIgnoresProvider IgnoresProvider,
        IOptionsAccessor OptionsAccessor,
        IInternalDiffController InternalDiffController,
        IInternalDiffCommandExecutor InternalDiffCommandExecutor,
        IRepositoryConfigurator RepositoryConfigurator,
        IWorkspaceExplorer WorkspaceExplorer,
        IUIFactory UIFactory,
        IThreadHelper ThreadHelper,
        IQuickDiffCommandExecutor QuickDiffCommandExecutor,
        IOutputWindow OutputWindow,
        System.TimeProvider TimeProvider)
    {
        /// <summary>
        /// Derives the rest: a WCRootInfoProvider over the coordinator, the workspace explorer and
        /// UI factory from visualStudio, the coordinator's output window and the system clock;
        /// ThreadHelper and QuickDiffCommandExecutor stay null, so code using them needs the full
        /// constructor.
        /// </summary>
        public CommandContext(IVisualStudio visualStudio, ITortoiseSvnClient tortoiseSvn, IShowMessageLogger logger, ICoordinator coordinator,
            IStatusProvider statusProvider, IWcRootControl wcRootControl, IProtector protector, IIgnoresProvider ignoresProvider,
            IOptionsAccessor optionsAccessor, IInternalDiffController internalDiffController,
            IInternalDiffCommandExecutor internalDiffCommandExecutor, IRepositoryConfigurator repositoryConfigurator)
            : this(visualStudio, tortoiseSvn, logger, coordinator, new WCRootInfoProvider(coordinator), statusProvider, wcRootControl, protector, ignoresProvider,
                  optionsAccessor, internalDiffController, internalDiffCommandExecutor, repositoryConfigurator, visualStudio.WorkspaceExplorer, visualStudio.UIFactory, null, null,
                  coordinator.OutputWindow, System.TimeProvider.System)
        {
        }
    }
}
