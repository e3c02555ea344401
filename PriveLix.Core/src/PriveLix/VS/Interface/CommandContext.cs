/*
 * Carries twelve services that commands draw on. Each is fixed in a readonly public field at
 * construction, so it cannot be replaced later.
 */
using PriveLix.Core;
using PriveLix.TSVN;

namespace PriveLix.VS.Interface {
  public class CommandContext {
    public readonly IVisualStudio VisualStudio;
    /// <summary>
    /// Exposed as TortoiseSvn, but it is the object passed as tortoiseSVNClient.
    /// </summary>
    public readonly ITortoiseSvnClient TortoiseSvn;
    public readonly ILogger Logger;
    public readonly ICoordinator Coordinator;
    public readonly IStatusProvider StatusProvider;
    public readonly IWcRootControl WcRootControl;
    public readonly IProtector Protector;
    public readonly IIgnoresProvider IgnoresProvider;
    public readonly IOptionsAccessor OptionsAccessor;
    /// <summary>
    /// The internal diff controller and the internal diff command executor are held as two separate
    /// fields, each taken from its own argument.
    /// </summary>
    public readonly IInternalDiffController InternalDiffController;
    public readonly IInternalDiffCommandExecutor InternalDiffCommandExecutor;
    public readonly IRepositoryConfigurator RepositoryConfigurator;

    /// <summary>
    /// Each argument is stored exactly as given, with no null checks. A null service stays null in
    /// its field until some caller reads it.
    /// </summary>
    public CommandContext(IVisualStudio visualStudio, ITortoiseSvnClient tortoiseSVNClient, ILogger logger,
      ICoordinator coordinator, IStatusProvider statusProvider, IWcRootControl wcRootControl, IProtector protector, IIgnoresProvider ignoresProvider,
      IOptionsAccessor optionsAccessor, IInternalDiffController internalDiffController, IInternalDiffCommandExecutor internalDiffCommandExecutor,
      IRepositoryConfigurator repositoryConfigurator) {
      VisualStudio = visualStudio;
      TortoiseSvn = tortoiseSVNClient;
      Logger = logger;
      Coordinator = coordinator;
      StatusProvider = statusProvider;
      WcRootControl = wcRootControl;
      Protector = protector;
      IgnoresProvider = ignoresProvider;
      OptionsAccessor = optionsAccessor;
      InternalDiffController = internalDiffController;
      InternalDiffCommandExecutor = internalDiffCommandExecutor;
      RepositoryConfigurator = repositoryConfigurator;
    }
  }

}
