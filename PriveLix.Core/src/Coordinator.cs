/*
 * Hosts the source-control extension inside the IDE by building its shared services and
 * subsystems, starting them together, and tearing them down again. The constructor creates the
 * license protector, working-copy root control, options and status manager first, because later
 * subsystems take them as arguments. Each subsystem is then hooked onto the
 * SubsystemsCoordinator's connect and disconnect events, so they only start when
 * ConnectToVisualStudio calls its Connect. IDE command events are routed to CommandsHandler, with
 * licensed commands gated on registration. StatusManager's path-status changes fan out to quick
 * diff, pending changes and command-state refresh. A failure during construction is logged, the
 * partly built object is disposed and the exception is rethrown.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using ManagedSVN;

using PriveLix.Core.Licensing;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using PriveLix.TSVN;
using PriveLix.UI;

namespace PriveLix.Core {
    /// <summary>
    /// Implements ICoordinator and passes itself to Configurator, the locking CommandContext and
    /// WCRootComboSubsystem, so those parts reach the working-copy URLs and the modal-command hooks
    /// through this object.
    /// </summary>
    public class Coordinator : ICoordinator, IDisposable
    {
        public IOutputWindow OutputWindow {
            get {
                return this.outputWindow;
            }
        }

        /// <summary>
        /// Construction order matters: statusManager must exist before the quick diff, pending
        /// changes, diff and merge subsystems that receive it, and the controllers must exist
        /// before Configurator and the locking context capture them.
        /// </summary>
        public Coordinator(IVisualStudio visualStudio, IOutputWindow outputWindow) {
            this.visualStudio = visualStudio;
            this.visualStudioStatusIcons = visualStudio.VisualStudioStatusIcons;
            this.outputWindow = outputWindow;
            this.logger = new ShowMessageLogger(outputWindow);

            // Any exception below is logged, reported in the output window and a message box, and
            // followed by Dispose before being rethrown, so the host sees the failure.
            try {
                // Ensure PriveLix SVN C# library is initialized
                MSVN.Initialize();
                // The newer classes' client (PriveLix.Subversion.SvnClient) draws on a worker pool of its own.
                this.subversionInitializer = new MSVNInitializer();

                // A failure here is only logged, and initialization continues without the config
                // folder.
                try {
                    // Ensure that it is OK to work without SVN config folder.
                    MSVN.EnsureConfig();
                }
                catch (Exception e) {
                    Log.ReportException(e);
                }

                // The protector must be built before SubsystemsCoordinator, OptionsPageProvider
                // and Configurator, which all receive it.
                this.InitializeProtector();

                this.wcRootControl = new WcRootControl(visualStudio);

                this.optionsAccessor = new OptionsAccessor();
                this.ignoresProvider = new IgnoresProvider(this.optionsAccessor);
                this.repositoryConfigurator = new RepositoryConfigurator(visualStudio.GetMainWindow());

                // Created before any ConnectSubsystem call, because those calls subscribe to this
                // object's events.
                this.subsystemsCoordinator = new SubsystemsCoordinator(this.protector, this.wcRootControl, visualStudio,
                    new UpgradeWcNotifier(outputWindow));
                // Relayed to this class's own public WCURLChanged event through OnWcUrlChanged.
                this.subsystemsCoordinator.WCURLChanged += this.OnWcUrlChanged;

                // ConnectSubsystem only subscribes handlers, and nothing starts until
                // subsystemsCoordinator.Connect runs. Multicast handlers run in subscription
                // order, so status connects first and the WC root combo connects last.
                this.ConnectSubsystem(this.InitializeStatusSubsystem());
                this.ConnectSubsystem(this.InitializeFileOperationsSubsystem());
                // Quick diff has to come before pending changes, since PendingChangesController is
                // handed quickDiffController, which would still be null otherwise.
                this.ConnectSubsystem(this.InitializeQuickDiffSubsystem());
                this.ConnectSubsystem(this.InitializePendingChangesWindowSubsystem());
                this.ConnectSubsystem(this.InitializeInternalDiffSubsystem());
                this.ConnectSubsystem(this.InitializeInternalMergeSubsystem());
                this.ConnectSubsystem(this.InitializeWCRootComboSubsystem());

                this.commandsHandler = new CommandsHandler();
                this.tortoiseSvnClient = new TortoiseSVNClient(new TortoiseSVNRegistry(),
                    new ExecutableExecutorFactory(), visualStudio.GetMainWindow());

                // Connect registers the options page right away, independently of the subsystem
                // connect cycle.
                this.optionsPageProvider = new OptionsPageProvider(visualStudio, this.visualStudioStatusIcons, protector, this.tortoiseSvnClient,
                    this.optionsAccessor);
                this.optionsPageProvider.Connect();

                // Commands are created from controllers built above, so this must follow subsystem
                // initialization.
                Configurator configurator = new Configurator(this.tortoiseSvnClient, visualStudio, this.logger, this.commandsHandler, this.protector,
                    this, this.statusManager, this.wcRootControl, this.ignoresProvider, this.quickDiffController, this.internalDiffController,
                    this.internalDiffController, this.internalMergeController, this.pendingChangesController, this.pendingChangesController,
                    new ExplorerCommandExecutor(), this.optionsAccessor, this.repositoryConfigurator);
                // CreateCommands also fills configurator.EditConflictsExecutor, which the info bar
                // subsystem below takes.
                configurator.CreateCommands();

                // Locking is set up only now because its CommandContext takes tortoiseSvnClient
                // and internalDiffController, which exist only after the steps above.
                this.ConnectSubsystem(this.InitializeLockingSubsystem(this.optionsAccessor));
                this.ConnectSubsystem(new UIContextSubsystem(visualStudio.UIContextManager));
                this.ConnectSubsystem(new InfoBarStatusSubsystem(visualStudio, this.statusManager, configurator.EditConflictsExecutor));

                // High-contrast icons are enabled only when the stored icon style equals
                // HighContrast.
                this.visualStudioStatusIcons.SetHighContrastIcons(StatusIconsStyle.HighContrast == this.optionsAccessor.GetStatusIconsStyle());
                // This only turns the top-level menu on. A false option leaves the host's current
                // setting untouched.
                if (this.optionsAccessor.GetTopLevelMenuEnabled())
                    visualStudio.TopLevelMenuEnabled = true;

                // A failure to hook into the IDE is logged but does not abort construction.
                try {
                    this.ConnectToVisualStudio();
                }
                catch (Exception e) {
                    Log.ReportException(e);
                }

                // Any status change also makes the IDE re-query command states, through
                // OnPathStatusChanged.
                this.statusManager.PathStatusChanged += this.OnPathStatusChanged;

                this.trayIconManager = new TrayIconManager();
                this.evaluationReminder = new EvaluationReminder(this.protector, this.trayIconManager, this.optionsAccessor);
                // Lets the reminder react when registration changes while running.
                this.protector.RegistrationChanged += this.evaluationReminder.OnRegistrationChanged;

                // When unregistered, the expired-evaluation message appears only if a license
                // exists, passes IsCorrect and is expired at the current UTC time. A missing or
                // incorrect license, or an unexpired one, gets the generic not-registered message.
                if (!this.IsRegistered()) {
                    License license = this.protector.GetCurrentLicense();
                    if (license != null && LicenseVerificator.IsCorrect(license) && LicenseVerificator.IsExpired(license, DateTime.UtcNow)) {
                        this.logger.LogOutput(
                            "All functions of PriveLix are disabled because your evaluation period is expired.\n" +
                            "You can purchase PriveLix license at http://www.product.example/purchase/\n");
                    }
                    else {
                        this.logger.LogOutput(
                            "All functions of PriveLix are disabled because this copy of product is not registered.\n" +
                            "You can purchase PriveLix license at http://www.product.example/purchase/\n");
                    }
                }

                // Ensure ManagedSVN is fully initialized here.
                // Otherwise it will be fully initialized when first use.
                // But context menu is initialized on main thread,
                // so, expect delays when context menu is opened first.
                using (new Client()) {
                }
            }
            catch (Exception e) {
                // Logging runs first, so the exception is recorded even if showing the messages
                // fails.
                Log.ReportException(e);
                this.logger.LogOutput(String.Format(
                    "PriveLix initialization has failed. All PriveLix features are disabled. " +
                    "More error details are available in:\n{0}\n", Log.LogFileName));
                this.logger.ShowMessage("PriveLix initialization failed. For more details see Output window.");

                // Dispose may meet fields that were never created, so its exceptions are swallowed
                // to let the original one propagate.
                try {
                    this.Dispose();
                }
                catch (Exception) { }

                // A bare throw keeps the original exception and stack trace.
                throw;
            }
        }

        /// <summary>
        /// The disposed flag is set before any teardown, so a second call does nothing. The order
        /// is significant: pending changes and quick diff unsubscribe from statusManager before
        /// DeinitializeStatus disposes it and sets it to null.
        /// </summary>
        public void Dispose() {
            if (!this.disposed) {
                this.disposed = true;

                this.subsystemsCoordinator.WCURLChanged -= this.OnWcUrlChanged;

                if (this.optionsPageProvider != null) {
                    this.optionsPageProvider.Disconnect();
                    this.optionsPageProvider = null;
                }

                this.protector.RegistrationChanged -= this.evaluationReminder.OnRegistrationChanged;
                if (this.evaluationReminder != null) {
                    this.evaluationReminder.Dispose();
                    this.evaluationReminder = null;
                }

                if (this.trayIconManager != null) {
                    this.trayIconManager.Dispose();
                    this.trayIconManager = null;
                }

                // This must happen before DeinitializeStatus nulls statusManager.
                this.statusManager.PathStatusChanged -= this.OnPathStatusChanged;

                this.DeinitializePendingChangesWindowSubsystem();

                this.DeinitializeInternalDiffSubsystem();

                this.DeinitializeInternalMergeSubsystem();

                // This uses statusManager too, so it also has to precede DeinitializeStatus.
                this.DeinitializeQuickDiff();

                this.DeinitializeStatus();

                this.DeinitializeFileOp();

                // This runs before wcRootControl is cleared, because it calls
                // wcRootControl.Disconnect.
                this.DisconnectFromVisualStudio();

                this.wcRootControl = null;

                if (this.updateNotifier != null) {
                    this.updateNotifier.Dispose();
                    this.updateNotifier = null;
                }

                // Ensure ManagedSVN is terminated.
                MSVN.Terminate();
                // Null-conditional, since construction may have failed before this object was
                // created.
                this.subversionInitializer?.Dispose();
            }
        }

        /// <summary>
        /// Builds the protector from two registry license stores under the same key path, one for
        /// the current user and one for the machine. The RSA verification key is read from the
        /// assembly's embedded "public.key" resource. The decoder sequence receives the RSA codec
        /// first and the XOR codec second.
        /// </summary>
        private void InitializeProtector() {
            ILicenseStorer licenseStorer = new RegistryLicenseStorer(Registry.CurrentUser, @"Software\PriveLix\PriveLix");
            ILicenseStorer licenseStorerMachineMode = new RegistryLicenseStorer(Registry.LocalMachine, @"Software\PriveLix\PriveLix");
            System.Security.Cryptography.RSAParameters licenseVerificationKey =
                RSAParametersLoader.LoadFromResource(System.Reflection.Assembly.GetAssembly(typeof(Coordinator)), @"public.key");

            RSALicenseCodec verifier = new RSALicenseCodec(licenseVerificationKey);
            XorLicenseCodec obfuscator = new XorLicenseCodec();

            this.protector = new Protector(licenseStorer, licenseStorerMachineMode,
                new DecoderSequence(new IDecoder[] { verifier, obfuscator }), new DomainJoinChecker());
        }

        /// <summary>
        /// File-system change notifications feed statusManager.UpdatePaths, and statusManager asks
        /// OnIsPathEdited whether a file has unsaved edits.
        /// </summary>
        private ISubsystem InitializeStatusSubsystem() {
            this.statusManager = new StatusManager();
            this.statusManager.IsPathEdited += this.OnIsPathEdited;

            this.statusAdapter = new StatusAdapter(this.visualStudio, this.visualStudioStatusIcons, this.statusManager);

            this.fileSystemNotifier = new FileSystemNotifier();
            this.fileSystemNotifier.PathsChanged += this.statusManager.UpdatePaths;

            this.statusSubsystem = new StatusSubsystem(this.statusManager, this.fileSystemNotifier, this.statusAdapter, this.visualStudioStatusIcons, this.visualStudio);
            return this.statusSubsystem;
        }

        /// <summary>
        /// Handlers are removed before the fields are cleared, and statusManager is disposed,
        /// because it is owned here.
        /// </summary>
        private void DeinitializeStatus() {
            if (this.fileSystemNotifier != null) {
                this.fileSystemNotifier.PathsChanged -= this.statusManager.UpdatePaths;
                this.fileSystemNotifier = null;
            }

            this.statusAdapter = null;

            if (this.statusManager != null) {
                this.statusManager.IsPathEdited -= this.OnIsPathEdited;
                this.statusManager.Dispose();
                this.statusManager = null;
            }
        }

        /// <summary>
        /// The status subsystem is created before quick diff, so until quickDiffController exists
        /// the answer is Unknown.
        /// </summary>
        private EditedStatus OnIsPathEdited(String path) {
            if (this.quickDiffController == null) {
                return EditedStatus.Unknown;
            }

            return this.quickDiffController.IsFileEdited(path);
        }

        /// <summary>
        /// Completes the loop with OnIsPathEdited: when quick diff reports a changed edit state,
        /// those paths are re-queried by statusManager.
        /// </summary>
        private void OnEditedStatusChanged(params string[] paths)
        {
            this.statusManager.UpdatePaths(paths);
        }

        /// <summary>
        /// The operations executor is wrapped in FileReloadDisableMixin, and the controller drives
        /// the wrapped instance. The logger and recorder proxies both consult wcRootControl.
        /// </summary>
        private ISubsystem InitializeFileOperationsSubsystem() {
            this.fileAdapter = new FileOperationsAdapter(this.visualStudio);

            this.fileExecutor = new FileReloadDisableMixin(new FileOperationsExecutor(this.logger, this.ignoresProvider),
                this.visualStudio);
            this.fileController = new FileOperationsController(this.fileExecutor, this.logger);

            this.fileOpLogger = new FileOpLoggerProxy(this.wcRootControl, this.logger);
            this.fileOpCodeRecorder = new FileOpCodeRecorderProxy(this.wcRootControl, this.logger);

            this.fileOperationsSubsystem = new FileOperationsSubsystem(this.fileAdapter,
                this.fileExecutor, this.fileController, this.fileOpLogger, this.fileOpCodeRecorder, this.visualStudio);
            return this.fileOperationsSubsystem;
        }

        /// <summary>
        /// Only the controller is disposed. The other file-operation objects are simply released.
        /// </summary>
        private void DeinitializeFileOp() {
            if (this.fileOpCodeRecorder != null) {
                this.fileOpCodeRecorder = null;
            }

            if (this.fileOpLogger != null) {
                this.fileOpLogger = null;
            }

            if (this.fileController != null) {
                this.fileController.Dispose();
                this.fileController = null;
            }
            if (this.fileExecutor != null) {
                this.fileExecutor = null;
            }
            if (this.fileAdapter != null) {
                this.fileAdapter = null;
            }
        }

        /// <summary>
        /// LockingHandler's three events are answered by the executor for lock attempts and by the
        /// status provider for lock and read-only queries.
        /// </summary>
        private ISubsystem InitializeLockingSubsystem(IOptionsAccessor optionsAccessor) {

            CommandContext lockUnlockContext = new CommandContext(this.visualStudio, this.tortoiseSvnClient, this.logger, this,
                this.statusManager, this.wcRootControl, this.protector, this.ignoresProvider, optionsAccessor, internalDiffController, internalDiffController,
                this.repositoryConfigurator);
            this.lockingExecutor = new LockingExecutor(lockUnlockContext);

            this.lockingStatusProvider = new LockingStatusProvider(this.statusManager);

            this.lockingHandler = new LockingHandler();
            this.lockingHandler.TryToLock += new TryToLockHandler(this.lockingExecutor.TryToLock);
            this.lockingHandler.GetLockStatus += new GetLockStatusHandler(this.lockingStatusProvider.GetLockStatus);
            this.lockingHandler.IsReadOnly += new IsReadOnlyHandler(this.lockingStatusProvider.IsReadOnly);

            this.lockingSubsystem = new LockingSubsystem(this.visualStudio, this.lockingHandler);
            return this.lockingSubsystem;
        }

        private ISubsystem InitializeQuickDiffSubsystem() {
            this.quickDiffController = new QuickDiffController();
            this.quickDiffController.EditedStatusChanged += this.OnEditedStatusChanged;

            // The quick diff subsystem also listens to status changes, and DeinitializeQuickDiff
            // removes that handler.
            this.quickDiffSubsystem = new QuickDiffSubsystem(this.quickDiffController, this.statusManager, this.visualStudio, this.optionsAccessor);
            this.statusManager.PathStatusChanged += this.quickDiffSubsystem.OnPathStatusChanged;
            return this.quickDiffSubsystem;
        }

        private void DeinitializeQuickDiff() {
            this.statusManager.PathStatusChanged -= this.quickDiffSubsystem.OnPathStatusChanged;
            if (this.quickDiffController != null) {
                this.quickDiffController = null;
            }
        }

        private ISubsystem InitializeInternalDiffSubsystem() {
            this.internalDiffController = new InternalDiffController();
            this.internalDiffSubsystem = new InternalDiffSubsystem(this.internalDiffController, this.statusManager, this.visualStudio);
            return this.internalDiffSubsystem;
        }

        private void DeinitializeInternalDiffSubsystem() {
            this.internalDiffSubsystem = null;
            this.internalDiffController = null;
        }

        private ISubsystem InitializeInternalMergeSubsystem() {
            this.internalMergeController = new InternalMergeController(new InternalMergeModel(), new MessageBoxExecutor(this.visualStudio.GetMainWindow()));
            this.internalMergeSubsystem = new InternalMergeSubsystem(this.internalMergeController, this.visualStudio.InternalMergeService,
                this.statusManager, this.visualStudio);
            return this.internalMergeSubsystem;
        }

        private void DeinitializeInternalMergeSubsystem() {
            this.internalMergeSubsystem = null;
            this.internalMergeController = null;
        }

        /// <summary>
        /// Icons are chosen by the host's IsMetroUI flag.
        /// </summary>
        private ISubsystem InitializePendingChangesWindowSubsystem() {
            PendingChangesIconsProvider iconsProvider = new PendingChangesIconsProvider(this.visualStudio.IsMetroUI);

            this.pendingChangesController = new PendingChangesController(this.visualStudio, this.visualStudio.PendingChangesWindow,
                this.statusManager, iconsProvider, this.optionsAccessor, this.quickDiffController);
            this.pendingChangesWindowSubsystem = new PendingChangesWindowSubsystem(this.pendingChangesController);
            // Subscribed here and unsubscribed in DeinitializePendingChangesWindowSubsystem, which
            // must run while statusManager is still set.
            this.statusManager.PathStatusChanged += this.pendingChangesWindowSubsystem.OnPathStatusChanged;
            return this.pendingChangesWindowSubsystem;
        }

        private void DeinitializePendingChangesWindowSubsystem() {
            this.statusManager.PathStatusChanged -= this.pendingChangesWindowSubsystem.OnPathStatusChanged;
            this.pendingChangesController = null;
        }

        /// <summary>
        /// The subsystem is kept in no field, so it is reachable only through the
        /// SubsystemsCoordinator handlers that ConnectSubsystem adds.
        /// </summary>
        private ISubsystem InitializeWCRootComboSubsystem() {
            WCRootComboSubsystem subsystem = new WCRootComboSubsystem(this.visualStudio, this);
            return subsystem;
        }

        /// <summary>
        /// wcRootControl connects before subsystemsCoordinator, whose Connect raises
        /// OnConnectSubsystem for every subsystem subscribed earlier.
        /// </summary>
        private void ConnectToVisualStudio() {
            this.visualStudio.CommandExec += this.OnCommandExec;
            this.visualStudio.CommandQueryStatus += this.OnCommandQueryStatus;
            this.visualStudio.CommandQueryText += this.OnCommandQueryText;

            this.wcRootControl.Connect();
            this.subsystemsCoordinator.Connect();
        }

        /// <summary>
        /// Calling this twice for the same subsystem would subscribe it twice, and it would then be
        /// connected twice.
        /// </summary>
        private void ConnectSubsystem(ISubsystem subsystem) {
            this.subsystemsCoordinator.OnConnectSubsystem += subsystem.ConnectSubsystem;
            this.subsystemsCoordinator.OnDisconnectSubsystem += subsystem.DisconnectSubsystem;
        }

        /// <summary>
        /// Mirrors ConnectToVisualStudio in the same order.
        /// </summary>
        private void DisconnectFromVisualStudio() {
            this.visualStudio.CommandExec -= this.OnCommandExec;
            this.visualStudio.CommandQueryStatus -= this.OnCommandQueryStatus;
            this.visualStudio.CommandQueryText -= this.OnCommandQueryText;

            this.wcRootControl.Disconnect();
            this.subsystemsCoordinator.Disconnect();
        }

        /// <summary>
        /// A command runs when the product is registered or the command is not a licensed one.
        /// Otherwise a modal license dialog opens over the main window. Exceptions are logged and
        /// shown to the user instead of reaching the IDE.
        /// </summary>
        private void OnCommandExec(Object sender, CommandEventArgs e) {
            try {
                if (this.IsRegistered() || !this.commandsHandler.IsLicensed(e.CommandId)) {
                    this.commandsHandler.Exec(e);
                }
                else {
                    using (LicenseInformationDialog dialog = new LicenseInformationDialog(this.protector)) {
                        dialog.ShowDialog(this.visualStudio.GetMainWindow());
                    }
                }
            }
            catch (Exception exception) {
                Log.ReportException(exception);
                this.logger.ShowMessage(ExceptionMessageRetriever.GetMessage(exception));
            }
        }

        /// <summary>
        /// Status and text queries are answered without any registration check, unlike execution.
        /// </summary>
        private CommandState OnCommandQueryStatus(Object sender, CommandEventArgs e) {
            return this.commandsHandler.QueryStatus(e.CommandId);
        }

        private string OnCommandQueryText(Object sender, CommandEventArgs e) {
            return this.commandsHandler.QueryText(e.CommandId);
        }

        /// <summary>
        /// Asks the IDE to refresh command enablement. Errors are only logged, so a status update
        /// never fails because of this.
        /// </summary>
        private void OnPathStatusChanged(String[] paths, bool fullRefresh) {
            try {
                this.visualStudio.UpdateCommandState();
            }
            catch (Exception e) {
                Log.ReportException(e);
            }
        }

        private Boolean IsRegistered() {
            return this.protector.IsRegistered();
        }

        /// <summary>
        /// Delegates to SubsystemsCoordinator, which owns the subsystem connect and disconnect
        /// cycle.
        /// </summary>
        public void RestartSubsystems() {
            this.subsystemsCoordinator.RestartSubsystems();
        }

        public WcPathState WcRootPathState {
            get {
                return this.subsystemsCoordinator.WcRootPathState;
            }
        }

        public string WCRootURL {
            get {
                return this.subsystemsCoordinator.WCRootURL;
            }
        }

        public string ReposRootURL {
            get {
                return this.subsystemsCoordinator.ReposRootURL;
            }
        }

        /// <summary>
        /// Initialized with an empty delegate, so OnWcUrlChanged can invoke it with no null check.
        /// </summary>
        public event MethodInvoker WCURLChanged = delegate { };

        /// <summary>
        /// Pairs with AfterModalCommand and pauses automatic status updates while a modal command
        /// runs.
        /// </summary>
        public void BeforeModalCommand() {
            this.statusSubsystem.DisableAutomaticStatusUpdate();
        }

        /// <summary>
        /// Status updates resume and quick diff is invalidated without guards. The merge and URL
        /// invalidations are each wrapped, so one failing does not skip the other.
        /// </summary>
        public void AfterModalCommand() {
            this.statusSubsystem.EnableAutomaticStatusUpdate();
            this.quickDiffSubsystem.Invalidate();
            try
            {
                this.internalMergeSubsystem.Invalidate();
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
            try
            {
                this.subsystemsCoordinator.InvalidateWcUrls();
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        private void OnWcUrlChanged() {
            this.WCURLChanged();
        }

        /// <summary>
        /// Readonly fields are assigned only in the constructor. The others change during setup
        /// helpers or Dispose.
        /// </summary>
        private readonly IVisualStudio visualStudio;
        private readonly IVisualStudioStatusIcons visualStudioStatusIcons;
        private readonly OptionsAccessor optionsAccessor;
        private readonly CommandsHandler commandsHandler;

        private LockingStatusProvider lockingStatusProvider;
        private LockingHandler lockingHandler;
        private LockingExecutor lockingExecutor;
        private LockingSubsystem lockingSubsystem;

        private PendingChangesWindowSubsystem pendingChangesWindowSubsystem;
        private PendingChangesController pendingChangesController;

        private QuickDiffSubsystem quickDiffSubsystem;
        private QuickDiffController quickDiffController;

        private InternalDiffSubsystem internalDiffSubsystem;
        private InternalDiffController internalDiffController;

        private InternalMergeSubsystem internalMergeSubsystem;
        private InternalMergeController internalMergeController;

        private OptionsPageProvider optionsPageProvider;
        private readonly TortoiseSVNClient tortoiseSvnClient;

        private readonly IOutputWindow outputWindow;
        private readonly IShowMessageLogger logger;
        private readonly IIgnoresProvider ignoresProvider;

        /// <summary>
        /// Not readonly because InitializeProtector assigns it, and C# allows readonly assignment
        /// only in constructors.
        /// </summary>
        private Protector protector;
        private StatusManager statusManager;
        private IStatusAdapter statusAdapter;
        private StatusSubsystem statusSubsystem;
        private IFileSystemNotifier fileSystemNotifier;
        private FileOperationsAdapter fileAdapter;
        private IFileOperationsExecutor fileExecutor;
        private FileOperationsController fileController;
        private FileOpLoggerProxy fileOpLogger;
        private FileOpCodeRecorderProxy fileOpCodeRecorder;
        private FileOperationsSubsystem fileOperationsSubsystem;
        private WcRootControl wcRootControl;

        private readonly SubsystemsCoordinator subsystemsCoordinator;

        private UpdateNotifier updateNotifier;

        private TrayIconManager trayIconManager;

        private EvaluationReminder evaluationReminder;

        private readonly IRepositoryConfigurator repositoryConfigurator;

        private MSVNInitializer subversionInitializer;

        /// <summary>
        /// Set once by Dispose so that teardown runs at most once.
        /// </summary>
        private bool disposed;
    }
}
