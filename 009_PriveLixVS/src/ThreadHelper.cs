using System;
using System.Threading.Tasks;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    public class ThreadHelper : IThreadHelper
    {
        public void CompleteSynchronously(Func<Task> asyncMethod)
        {
            var jtf = Microsoft.VisualStudio.Shell.VsTaskLibraryHelper.WithPriority(
                Microsoft.VisualStudio.Shell.ThreadHelper.JoinableTaskFactory,
                Microsoft.VisualStudio.Shell.VsTaskRunContext.UIThreadNormalPriority);
            jtf.Run(asyncMethod);
        }

        public T CompleteSynchronously<T>(Func<Task<T>> asyncMethod)
        {
            var jtf = Microsoft.VisualStudio.Shell.VsTaskLibraryHelper.WithPriority(
                Microsoft.VisualStudio.Shell.ThreadHelper.JoinableTaskFactory,
                Microsoft.VisualStudio.Shell.VsTaskRunContext.UIThreadNormalPriority);
            return jtf.Run(asyncMethod);
        }

        public IAwaitable SwitchToMainThreadAsync()
        {
            var jtf = Microsoft.VisualStudio.Shell.ThreadHelper.JoinableTaskFactory;

            return new MainThreadAwaitable(jtf.SwitchToMainThreadAsync());
        }

        class MainThreadAwaitable : IAwaitable, IAwaiter
        {
            Microsoft.VisualStudio.Threading.JoinableTaskFactory.MainThreadAwaiter awaiter;

            public MainThreadAwaitable(Microsoft.VisualStudio.Threading.JoinableTaskFactory.MainThreadAwaitable inner)
            {
                this.awaiter = inner.GetAwaiter();
            }

            public IAwaiter GetAwaiter()
            {
                return this;
            }

            public void OnCompleted(Action continuation)
            {
                this.awaiter.OnCompleted(continuation);
            }

            public bool IsCompleted 
            { 
                get { return this.awaiter.IsCompleted; } 
            }

            public void GetResult()
            {
                this.awaiter.GetResult();
            }

        }
    }
}
