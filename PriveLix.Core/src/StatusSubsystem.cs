/*
 * Manages the status parts for one working-copy root: status icons, status manager, status adapter
 * and file system notifier. ConnectSubsystem starts them in order and records the root,
 * DisconnectSubsystem stops them in reverse order and clears it, and the Enable/Disable pair only
 * pauses and resumes the notifier.
 */
namespace PriveLix.Core {
    using PriveLix.VS.Interface;

    public class StatusSubsystem : ISubsystem {
        private readonly IStatusManager statusManager;
        private readonly IFileSystemNotifier fileSystemNotifier;
        private readonly IStatusAdapter statusAdapter;
        private readonly IVisualStudioStatusIcons visualStudioStatusIcons;
        private readonly IVisualStudio visualStudio;

        /// <summary>
        /// Null while disconnected; set only after every connect step has returned.
        /// </summary>
        public string StatusRoot {
            get;
            private set;
        }

        public StatusSubsystem(IStatusManager statusManager, IFileSystemNotifier fileSystemNotifier, IStatusAdapter statusAdapter, IVisualStudioStatusIcons visualStudioStatusIcons, IVisualStudio visualStudio) {
            this.statusManager = statusManager;
            this.fileSystemNotifier = fileSystemNotifier;
            this.statusAdapter = statusAdapter;
            this.visualStudioStatusIcons = visualStudioStatusIcons;
            this.visualStudio = visualStudio;
        }

        public void EnableAutomaticStatusUpdate() {
            // A null root means the subsystem is not connected, so there is nothing to resume;
            // otherwise a refresh first covers changes missed while paused.
            if (this.StatusRoot != null) {
                this.statusManager.UpdateWorkingCopy(false);
                this.fileSystemNotifier.Connect(this.StatusRoot);
            }
        }

        /// <summary>
        /// Leaves StatusRoot and the other parts connected so EnableAutomaticStatusUpdate can
        /// resume later.
        /// </summary>
        public void DisableAutomaticStatusUpdate() {
            this.fileSystemNotifier.Disconnect();
        }

        /// <summary>
        /// The working copy is refreshed before the notifier starts, and the notifier is connected
        /// last; if a step throws, StatusRoot keeps its previous value.
        /// </summary>
        public void ConnectSubsystem(string wcroot) {
            this.visualStudioStatusIcons.ConnectStatusIcons();
            this.statusManager.Connect(wcroot);
            this.statusAdapter.Connect();
            this.statusManager.UpdateWorkingCopy(false);
            this.fileSystemNotifier.Connect(wcroot);
            this.StatusRoot = wcroot;
        }

        /// <summary>
        /// Parts are stopped in reverse order of connection, notifier first so that no file events
        /// arrive while the others shut down.
        /// </summary>
        public void DisconnectSubsystem(bool keepSolution) {
            this.fileSystemNotifier.Disconnect();
            this.statusAdapter.Disconnect();
            this.statusManager.Disconnect();
            this.visualStudioStatusIcons.DisconnectStatusIcons();
            // With keepSolution, Visual Studio is told to drop all status values shown for the
            // still-open solution.
            if (keepSolution) {
                this.visualStudio.InvalidateAllStatuses();
            }
            this.StatusRoot = null;
        }
    }
}
