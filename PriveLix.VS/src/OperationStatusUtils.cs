/*
 * Blocks the calling UI thread on a task while a modal status view is shown.
 */
using System.Threading.Tasks;
using Microsoft.VisualStudio.TaskStatusCenter;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    public static class OperationStatusUtils
    {
        public static void WaitModal(Task task, IOperationStatusViewModel statusViewModel)
        {
            // An unfinished task gets a continuation on the UI context that closes the view, which
            // ends ShowModal, and then rethrows; the final GetResult surfaces the original
            // exception unwrapped.
            if (!task.IsCompleted)
            {
                var statusView = OperationStatusView.Create(statusViewModel);

                var uiContextScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                task = task.ContinueWith(antecedentTask =>
                {
                    statusView.Close();
                    antecedentTask.GetAwaiter().GetResult();
                }, uiContextScheduler);

                statusView.ShowModal();
            }

            task.GetAwaiter().GetResult();
        }
    }
}
