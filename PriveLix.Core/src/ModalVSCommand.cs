/*
 * Runs a TortoiseProc executor on a worker thread while the calling thread pumps a modal UI
 * message loop, so Visual Studio stays blocked but responsive until the Tortoise process finishes
 * or the user dismisses the wait. Exec saves all files, suspends automatic status updates and file
 * reloading, and tracks file changes around the run. Work starts the executor and blocks on a
 * shared reset event that either the finished event or the dismiss button sets; the worker's
 * completion callback then stops the message loop so Exec can resume.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using PriveLix.TSVN;

namespace PriveLix.Core
{
    ///<summary>
    ///Base implementation for commands that are executing
    ///TortoiseProc commands and waiting for results
    ///Allows to cancel the TortoiseProc commands with customized UI
    ///</summary>
    public abstract class ModalVSCommand : VisualStudioCommand
    {
        private ModalUI modalUI = null;
        /// <summary>
        /// Set by OnExecutorFinished or OnDismissClicked to release the wait in Work; Exec replaces
        /// it with a fresh unsignalled event on each run so that a signal left from an earlier run
        /// cannot end the next wait at once.
        /// </summary>
        private ManualResetEvent endWaitingEvent = new ManualResetEvent(false);
        private ITortoiseExecutor executor = null;
        /// <summary>
        /// Subclasses supply the executor; Work calls this on the worker thread, not on the UI
        /// thread.
        /// </summary>
        public abstract ITortoiseExecutor GetExecutor();
        protected ModalVSCommand(CommandContext ctx) 
            : base(ctx)
        {}

        public override void Exec()
        {
            using (modalUI = new ModalUI(Context.VisualStudio, Context.Logger))
            {
                endWaitingEvent.Close();
                endWaitingEvent = new ManualResetEvent(false);
                Context.StatusSubsystem.DisableAutomaticStatusUpdate();
                try
                {
                    // If saving is cancelled or fails, nothing runs, and the outer finally still
                    // re-enables status updates.
                    if (!Context.VisualStudio.SaveAll())
                        return;
                    using (FileReloadDisabler disabler = new FileReloadDisabler(Context.VisualStudio))
                    {
                        FileChangesTrackerAdapter changesTracker = new FileChangesTrackerAdapter(Context.VisualStudio);
                        changesTracker.StartTracking();
                        bool wasSolutionClosed = false;
                        string solutionFile = Context.VisualStudio.GetSolutionFileName();
                        try
                        {
                            MethodInvoker invoker = new MethodInvoker(Work);
                            // Work runs on a thread-pool thread; WorkCallback stops the message
                            // loop when Work returns or throws.
                            invoker.BeginInvoke(new AsyncCallback(WorkCallback), invoker);
                            //run message loop for UI operations
                            modalUI.RunMessageLoop();

                            //stop tracking file changes
                            changesTracker.StopTracking(modalUI, out wasSolutionClosed);
                        }
                        finally
                        {
                            if (wasSolutionClosed)
                                MessageBox.Show(string.Format("Solution was closed because file \"{0}\" \nwas deleted from disk.", solutionFile), "Solution was closed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                }
                finally
                {
                    Context.StatusSubsystem.EnableAutomaticStatusUpdate();
                }
            }
        }

        private void WorkCallback(IAsyncResult ar)
        {
            MethodInvoker invoker = (MethodInvoker)ar.AsyncState;

            try
            {
                // EndInvoke rethrows any exception from Work, which is logged here instead of
                // being propagated; the loop is stopped either way, so Exec returns from
                // RunMessageLoop even when Work fails.
                invoker.EndInvoke(ar);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
            finally
            {
                modalUI.StopMessageLoop();
            }
        }

        private void Work()
        {
            executor = GetExecutor();
            executor.ExecutorFinished += OnExecutorFinished;

            try
            {
                executor.Start();

                modalUI.ShowShadow();
                try
                {
                    executor.TryFocus();

                    modalUI.FocusTortoiseClicked += OnFocusTortoiseClicked;
                    modalUI.DismissClicked += OnDismissClicked;

                    modalUI.ShowStatusTortoise();
                    // Blocks the worker thread until the executor finishes or the user clicks
                    // dismiss; dismissing only ends this wait, and no call in this method stops
                    // the executor.
                    endWaitingEvent.WaitOne();

                    modalUI.FocusTortoiseClicked -= OnFocusTortoiseClicked;
                    modalUI.DismissClicked -= OnDismissClicked;
                }
                finally
                {
                    modalUI.HideShadow();
                }
            }
            finally
            {
                executor.ExecutorFinished -= OnExecutorFinished;
            }
        }

        private void OnDismissClicked()
        {
            endWaitingEvent.Set();
        }

        private void OnFocusTortoiseClicked()
        {
            // Null until Work has called GetExecutor.
            if(executor != null)
                executor.TryFocus();
        }

        private void OnExecutorFinished()
        {
            endWaitingEvent.Set();
        }
    }


}
