/*
 * Runs a caller-supplied action as a modal command in the IDE. The action is bracketed by the
 * coordinator's before and after hooks and can be preceded by a save-all. While it runs with file
 * reloading disabled, file changes on disk and in internal diff views are tracked. If tracking
 * reports that the open solution must close, the user is told which solution file was deleted.
 */
using System;
using System.Windows.Forms;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public static class ModalOperationWrapper
    {
        public static void Run(
            Action command,
            IVisualStudio visualStudio,
            ICoordinator coordinator,
            IInternalDiffController diffController,
            IInternalDiffCommandExecutor diffExecutor,
            bool saveAll)
        {
            coordinator.BeforeModalCommand();
            using (var finallyExec = new SafeFinallyExecutor(coordinator.AfterModalCommand))
            {
                // A failed save-all aborts before the action: nothing runs and no tracking starts.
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
                    // Recorded before the action so the closing message can still name the
                    // solution file afterwards; null when no solution is open, which suppresses
                    // the message.
                    var solutionPath = visualStudio.IsSolutionOpen() ? visualStudio.GetSolutionFileName() : null;

                    try
                    {
                        using (visualStudio.DisableFileReload())
                        {
                            command();
                        }

                        // Reached only when the action returns normally; if it throws,
                        // shouldCloseSolution stays false, so the finally block shows nothing and
                        // the exception propagates.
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
                // Runs the after-modal hook explicitly once tracking is done; the early return
                // after a failed save does not reach this line.
                finallyExec.Exec();
            }
        }
    }
}
