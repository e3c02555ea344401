/*
 * Runs a TortoiseSVN process while the IDE shows a modal window with its own message loop. Run
 * brackets that loop with the coordinator's hooks, an optional save-all and file change tracking,
 * as ModalOperationWrapper does for in-process actions. OnStartWork, handed to ModalUI as its work
 * callback, starts the process and waits asynchronously for it to exit. The process exiting, a
 * start failure or the Dismiss button stops the loop, and Run then finishes tracking and reports a
 * deleted solution file.
 */
using System.Threading;
using System.Windows.Forms;
using PriveLix.TSVN;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using System;
using System.Threading.Tasks;

namespace PriveLix.Core
{
    public class TortoiseSvnModalOperationWrapper
    {
        /// <summary>
        /// Assigned in Run so the Dismiss handler can stop the loop.
        /// </summary>
        private ModalUI modalUI;
        /// <summary>
        /// Null until OnStartWork starts the process, and still null if Start throws; the focus
        /// handler checks for that.
        /// </summary>
        private ITortoiseSvnProcess process;
        private readonly ITortoiseSvnExecutor executor;
        private readonly IVisualStudio visualStudio;
        private readonly ICoordinator coordinator;
        private readonly IInternalDiffController diffController;
        private readonly IInternalDiffCommandExecutor diffExecutor;
        private readonly bool saveAll;
        /// <summary>
        /// Shared by the Dismiss handler and the exit wait: canceling it ends the wait without the
        /// process having exited.
        /// </summary>
        private readonly CancellationTokenSource stopMessageLoopCancellationTokenSource;

        /// <summary>
        /// Each call builds a new wrapper, so process, UI and cancellation source belong to one
        /// operation only.
        /// </summary>
        public static void Run(ITortoiseSvnExecutor executor, 
            IVisualStudio visualStudio,
            ICoordinator coordinator,
            IInternalDiffController diffController,
            IInternalDiffCommandExecutor diffExecutor,
            bool saveAll)
        {
            var wrapper = new TortoiseSvnModalOperationWrapper(
                executor,
                visualStudio,
                coordinator,
                diffController,
                diffExecutor,
                saveAll);

            wrapper.Run();
        }


        private TortoiseSvnModalOperationWrapper(ITortoiseSvnExecutor executor, 
            IVisualStudio visualStudio,
            ICoordinator coordinator,
            IInternalDiffController diffController,
            IInternalDiffCommandExecutor diffExecutor,
            bool saveAll)
        {
            this.executor = executor;
            this.process = null;
            this.visualStudio = visualStudio;
            this.coordinator = coordinator;
            this.diffController = diffController;
            this.diffExecutor = diffExecutor;
            this.saveAll = saveAll;
            this.stopMessageLoopCancellationTokenSource = new CancellationTokenSource();
        }

        private void OnStartWork(IModalUI modalUI)
        {
            try
            {
                process = executor.Start();

                try
                {                    
                    // Bringing the TortoiseSVN window forward is best effort; a failure is only
                    // logged and the wait still begins.
                    process.TryFocus();
                }
                catch (Exception ex)
                {
                    Log.ReportException(ex);
                }

                // Not awaited: OnStartWork returns once the wait is pending, and the loop is
                // stopped later from the continuation when the process exits or Dismiss cancels
                // the token.
                WaitForExitAndShutdown(modalUI);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
                // No wait was started, so the loop is stopped here directly before the error is
                // shown.
                modalUI.StopMessageLoop();
                MessageBox.Show(visualStudio.GetMainWindow(), string.Format("Failure on running TortoiseSVN:\r\n{0}", e.Message),
                    "PriveLix",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        public void Run()
        {
            // Stored in the field as well as the local so OnDismissClicked can reach it; the using
            // block disposes it when Run leaves.
            using (var modalUI = this.modalUI = new ModalUI(visualStudio, OnStartWork))
            {
                coordinator.BeforeModalCommand();
                using (var finallyExec = new SafeFinallyExecutor(coordinator.AfterModalCommand))
                {
                    if (saveAll && !visualStudio.SaveAll())
                    {
                        return;
                    }

                    using (var fileChangesTracker = new FileChangesTrackerAdapter(visualStudio))
                    {
                        var internalDiffTracker = new InternalDiffFileTracker(diffController, diffExecutor);

                        fileChangesTracker.StartTracking();
                        internalDiffTracker.StartTracking();

                        var shouldCloseSolution = false;
                        var solutionPath = visualStudio.IsSolutionOpen() ? visualStudio.GetSolutionFileName() : null;

                        try
                        {
                            // Handlers are attached just before the loop and removed after it
                            // returns, so clicks are handled only while the operation is in
                            // progress.
                            modalUI.FocusTortoiseClicked += OnFocusTortoiseClicked;
                            modalUI.DismissClicked += OnDismissClicked;

                            using (visualStudio.DisableFileReload())
                            {
                                // The loop runs while TortoiseSVN works and is ended by the exit
                                // wait, the start-failure path or Dismiss; file reloading stays
                                // disabled for that whole time.
                                modalUI.RunMessageLoop();
                            }

                            modalUI.FocusTortoiseClicked -= OnFocusTortoiseClicked;
                            modalUI.DismissClicked -= OnDismissClicked;

                            // As in ModalOperationWrapper, reached only when the loop returns
                            // normally; otherwise no closed-solution message is shown.
                            fileChangesTracker.StopTracking(out shouldCloseSolution);
                            internalDiffTracker.StopTracking();
                        }
                        finally
                        {
                            if (solutionPath != null && shouldCloseSolution)
                            {
                                string text = string.Format(
                                    "Solution was closed because file \"{0}\" \nwas deleted from disk.",
                                    solutionPath);

                                MessageBox.Show(
                                    text,
                                    "Solution was closed",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Exclamation);
                            }
                        }                        
                    }
                    // Runs the after-modal hook explicitly; the early return after a failed save
                    // skips this line.
                    finallyExec.Exec();
                }
            }
        }

        private void OnDismissClicked()
        {
            // Cancel first so the pending exit wait ends, then stop the loop at once.
            stopMessageLoopCancellationTokenSource.Cancel();
            modalUI.StopMessageLoop();
        }

        private void OnFocusTortoiseClicked()
        {
            // Nothing to focus before the process has started or when starting failed; the focus
            // result is not used.
            if (process != null)
            {
                var result = process.TryFocus();
            }
        }

        private async Task WaitForExitAndShutdown(IModalUI modalUI)
        {
            try
            {
                // Any exception, including the cancellation raised by Dismiss, is swallowed so the
                // loop is always stopped below.
                await process.WaitForExitAsync(stopMessageLoopCancellationTokenSource.Token);
            }
            catch
            {
            }

            modalUI.StopMessageLoop();
        }
    }
}
