/*
 * Runs an external TortoiseSVN operation while Visual Studio waits in a modal message loop, then
 * cleans up. Run notifies the coordinator, optionally saves all documents, starts file-change and
 * internal-diff tracking, and enters the loop with file reloads disabled. The executor is started
 * from inside the loop by OnStartWork. The loop ends when the executor reports completion, the
 * user dismisses it, or starting fails. Afterwards tracking stops, the user is told if the open
 * solution's file was deleted, and the coordinator's after-command hook runs.
 */
using System;
using System.Windows.Forms;

using PriveLix.Utils;
using PriveLix.VS.Interface;
using PriveLix.TSVN;

namespace PriveLix.Core
{
    public class TortoiseModalOperationWrapper
    {
        private readonly ITortoiseExecutor executor;
        private readonly IVisualStudio visualStudio;
        private readonly ICoordinator coordinator;
        private readonly IInternalDiffController diffController;
        private readonly IInternalDiffCommandExecutor diffExecutor;

        private readonly bool saveAll;

        /// <summary>
        /// Assigned in Run; the event callbacks use it to stop the loop.
        /// </summary>
        private ModalUI modalUI;

        /// <summary>
        /// Builds a wrapper and runs it synchronously, returning only after the modal loop has
        /// ended.
        /// </summary>
        public static void Run(
            ITortoiseExecutor executor,
            IVisualStudio visualStudio,
            ICoordinator coordinator,
            IInternalDiffController diffController,
            IInternalDiffCommandExecutor diffExecutor,
            bool saveAll)
        {
            var wrapper = new TortoiseModalOperationWrapper(executor, visualStudio, coordinator, diffController, diffExecutor, saveAll);

            wrapper.Run();
        }

        TortoiseModalOperationWrapper(ITortoiseExecutor executor,
                                      IVisualStudio visualStudio,
                                      ICoordinator coordinator,
                                      IInternalDiffController diffController,
                                      IInternalDiffCommandExecutor diffExecutor,
                                      bool saveAll)
        {
            this.executor = executor;
            this.visualStudio = visualStudio;
            this.coordinator = coordinator;
            this.diffController = diffController;
            this.diffExecutor = diffExecutor;
            this.saveAll = saveAll;
        }

        /// <summary>
        /// Callback given to ModalUI. A focus failure is only logged, but a failure to start stops
        /// the loop at once and shows the error over the main window.
        /// </summary>
        void OnStartWork(IModalUI modalUI)
        {
            try
            {
                executor.Start(OnExecutorFinished);

                try
                {
                    executor.TryFocus();
                }
                catch (Exception ex)
                {
                    Log.ReportException(ex);
                }
            }
            catch (Exception ex)
            {
                Log.ReportException(ex);

                modalUI.StopMessageLoop();

                var message = string.Format("Failure on running TortoiseSVN:\r\n{0}", ex.Message);

                MessageBox.Show(visualStudio.GetMainWindow(), message, "PriveLix", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void Run()
        {
            using (modalUI = new ModalUI(visualStudio, OnStartWork))
            {
                // BeforeModalCommand is paired with AfterModalCommand, which is handed to
                // SafeFinallyExecutor and run by planner.Exec at the end.
                coordinator.BeforeModalCommand();
                using (var planner = new SafeFinallyExecutor(coordinator.AfterModalCommand))
                {
                    if (saveAll)
                    {
                        // A failed save ends the operation before any tracking or external tool
                        // starts.
                        if (!visualStudio.SaveAll())
                            return;
                    }

                    using (var tracker = new FileChangesTrackerAdapter(visualStudio))
                    {
                        var diffTracker = new InternalDiffFileTracker(diffController, diffExecutor);

                        tracker.StartTracking();
                        diffTracker.StartTracking();

                        var solutionClosed = false;

                        // Captured before the loop, because the solution may be closed while
                        // TortoiseSVN changes files.
                        var solutionFileName = visualStudio.IsSolutionOpen()
                            ? visualStudio.GetSolutionFileName()
                            : null;

                        try
                        {
                            modalUI.FocusTortoiseClicked += OnFocusTortoiseClicked;
                            modalUI.DismissClicked += OnDismissClicked;

                            // File reload prompts are suppressed for the duration of the loop.
                            using (visualStudio.DisableFileReload())
                            {
                                modalUI.RunMessageLoop();
                            }

                            modalUI.FocusTortoiseClicked -= OnFocusTortoiseClicked;
                            modalUI.DismissClicked -= OnDismissClicked;

                            // Reports whether tracking saw the solution closed, which the finally
                            // block uses for its notice.
                            tracker.StopTracking(out solutionClosed);

                            diffTracker.StopTracking();
                        }
                        finally
                        {
                            // The notice appears only when a solution was open beforehand and
                            // tracking reported it closed; if an exception skips StopTracking,
                            // solutionClosed stays false.
                            if ((solutionFileName != null) & solutionClosed)
                            {
                                MessageBox.Show(
                                    string.Format("Solution was closed because file \"{0}\" \nwas deleted from disk.", solutionFileName),
                                    "Solution was closed",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Exclamation);
                            }
                        }
                    }

                    planner.Exec();
                }
            }
        }

        private void OnDismissClicked()
        {
            modalUI.StopMessageLoop();
        }

        /// <summary>
        /// Handler for the loop's focus button; unlike in OnStartWork, a failure here is not
        /// caught.
        /// </summary>
        private void OnFocusTortoiseClicked()
        {
            if (executor != null)
            {
                executor.TryFocus();
            }
        }

        /// <summary>
        /// Completion callback passed to executor.Start; ends the modal loop so Run continues with
        /// its cleanup.
        /// </summary>
        void OnExecutorFinished()
        {
            modalUI.StopMessageLoop();
        }
    }
}
