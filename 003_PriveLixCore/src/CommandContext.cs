using System;
using PriveLix.TSVN;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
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
        System.TimeProvider TimeProvider);
}
