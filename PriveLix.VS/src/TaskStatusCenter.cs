/*
 * Adapts the platform task status center to the extension's own interface. PreRegister creates a
 * handler with the given title, no completion actions and default progress data, and wraps it. The
 * caller then passes the running task to RegisterTask, which the adapter forwards unchanged.
 */
using Microsoft.VisualStudio.TaskStatusCenter;
using System.Threading.Tasks;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    public class TaskStatusCenter : ITaskStatusCenter
    {
        private readonly IVsTaskStatusCenterService taskStatusCenterService;

        public TaskStatusCenter(IVsTaskStatusCenterService taskStatusCenterService)
        {
            this.taskStatusCenterService = taskStatusCenterService;
        }

        public ITaskStatusCenterTaskHandler PreRegister(string title)
        {
            var taskHandlerOptions = new TaskHandlerOptions()
            {
                Title = title,
                ActionsAfterCompletion = CompletionActions.None
            };
            var taskHandler = this.taskStatusCenterService.PreRegister(taskHandlerOptions, default(TaskProgressData));
            return new TaskHandlerAdapter(taskHandler);
        }

        /// <summary>
        /// Exposes only task registration from the wrapped platform handler.
        /// </summary>
        private class TaskHandlerAdapter : ITaskStatusCenterTaskHandler
        {
            private readonly ITaskHandler taskHandler;

            public TaskHandlerAdapter(ITaskHandler taskHandler)
            {
                this.taskHandler = taskHandler;
            }

            public void RegisterTask(Task task)
            {
                this.taskHandler.RegisterTask(task);
            }
        }
    }
}
