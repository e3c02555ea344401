/*
 * Wraps the Visual Studio JoinableTaskContext for the rest of the program. It creates a named task
 * collection and a factory bound to it, so every task started through JTF or Run is tracked by
 * that collection. Dispose waits until the collection is empty, so work started here finishes
 * before disposal completes. The Run overloads block the caller while the work runs with UI-thread
 * normal priority.
 */
namespace PriveLix.VS
{
    using System;
    using System.Runtime.CompilerServices;

    using Microsoft.VisualStudio.Shell;

    using Microsoft.VisualStudio.Threading;

    using PriveLix.VS.Interface;

    using System.Threading.Tasks;

    public class ThreadHelperAdapter : IThreadHelper, IDisposable
    {
        private readonly JoinableTaskCollection joinableTaskCollection;

        private readonly JoinableTaskFactory joinableTaskFactory;

        private bool disposed;

        public JoinableTaskFactory JTF
        {
            get { return this.joinableTaskFactory; }
        }

        public ThreadHelperAdapter(string taskCollectionName)
        {
            var joinableTaskContext = ThreadHelper.JoinableTaskContext;

            this.joinableTaskCollection = joinableTaskContext.CreateCollection();
            this.joinableTaskCollection.DisplayName = taskCollectionName;

            this.joinableTaskFactory = joinableTaskContext.CreateFactory(this.joinableTaskCollection);
        }

        public bool CheckAccess()
        {
            return ThreadHelper.CheckAccess();
        }

        public void Run(Func<Task> asyncMethod)
        {
            // The factory returned by WithPriority schedules UI-thread work at normal priority,
            // and Run blocks until asyncMethod completes, returning its result in the generic
            // overload.
            var inForeground = this.joinableTaskFactory.WithPriority(VsTaskRunContext.UIThreadNormalPriority);
            inForeground.Run(asyncMethod);
        }

        public T Run<T>(Func<Task<T>> asyncMethod)
        {
            var inForeground = this.joinableTaskFactory.WithPriority(VsTaskRunContext.UIThreadNormalPriority);
            return inForeground.Run(asyncMethod);
        }

        public void FileAndForget(Task task, string faultEventName)
        {
            // The task is not awaited. Its faults are observed and reported under faultEventName
            // instead of being thrown to the caller.
            task.FileAndForget(faultEventName);
        }

        public void Dispose()
        {
            if (!this.disposed)
            {
                try
                {
                    // Blocks through the global ThreadHelper factory until every tracked task has
                    // finished. Cancellations are swallowed, and Handle rethrows if any inner
                    // exception is not a cancellation, in which case disposed stays false and a
                    // later Dispose waits again.
                    ThreadHelper.JoinableTaskFactory.Run(this.joinableTaskCollection.JoinTillEmptyAsync);
                }
                catch (OperationCanceledException)
                { }
                catch (AggregateException exception)
                {
                    exception.Handle(inner => inner is OperationCanceledException);
                }

                this.disposed = true;
            }
        }
    }
}
