/*
 * Runs a command inside a modal section of the coordinator, after the solution is loaded and saved
 * and with file reloading turned off. File changes in the solution and in internal diff views are
 * tracked around the command, and a warning is shown if the solution file was deleted meanwhile.
 * AfterModalCommand is always reached through SafeFinallyExecutor, together with any exception
 * caught.
 */
using System;
using System.Windows.Forms;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public sealed class OperationWrapper
    {
        public static void Run(MethodInvoker command, IVisualStudio visualStudio, ICoordinator coordinator, IInternalDiffController diffController, IInternalDiffCommandExecutor diffExecutor)
        {
            coordinator.BeforeModalCommand();
            Exception error = null;
            try
            {
                visualStudio.EnsureSolutionIsLoaded();
                // A failed save ends the run here, but the outer finally still calls
                // AfterModalCommand with no error.
                if (!visualStudio.SaveAll())
                    return;

                using (IDisposable d = visualStudio.DisableFileReload())
                {
                    FileChangesTrackerAdapter solutionChangesTracker = new FileChangesTrackerAdapter(visualStudio);
                    InternalDiffFileTracker diffChangesTracker = new InternalDiffFileTracker(diffController, diffExecutor);
                    solutionChangesTracker.StartTracking();
                    diffChangesTracker.StartTracking();

                    bool solutionWasClosed = false;
                    string solution = visualStudio.GetSolutionFileName();

                    try
                    {
                        command();
                        // Tracking stops only when the command returns normally; if it throws,
                        // solutionWasClosed stays false and no warning is shown.
                        solutionChangesTracker.StopTracking(out solutionWasClosed);
                        diffChangesTracker.StopTracking();
                    }
                    finally
                    {
                        if (solutionWasClosed)
                        {
                            MessageBox.Show(string.Format("Solution was closed because file \"{0}\" \nwas deleted from disk.", solution),
                                "Solution was closed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }
            finally
            {
                SafeFinallyExecutor.Finally(coordinator.AfterModalCommand, error);
            }
        }
    }
}
