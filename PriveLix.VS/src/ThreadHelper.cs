/*
 * Exposes Visual Studio's shell threading services through IThreadHelper. Static members forward
 * to the shell's ThreadHelper. Instance members run async work synchronously on a
 * JoinableTaskFactory, file tasks for fault reporting, and offer an awaitable switch to the UI
 * thread. Run and CompleteSynchronously are the same operation, and both block the caller until
 * the delegate's task finishes.
 */
using System;
using System.Threading.Tasks;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    public class ThreadHelper : IThreadHelper
    {
        // This class hides Microsoft.VisualStudio.Shell.ThreadHelper from the code of namespace PriveLix.VS,
        // which calls these static members by the short name: they are the Shell's.
        public static Microsoft.VisualStudio.Threading.JoinableTaskFactory JoinableTaskFactory => Microsoft.VisualStudio.Shell.ThreadHelper.JoinableTaskFactory;

        public static Microsoft.VisualStudio.Threading.JoinableTaskContext JoinableTaskContext => Microsoft.VisualStudio.Shell.ThreadHelper.JoinableTaskContext;

        public static bool CheckAccess() => Microsoft.VisualStudio.Shell.ThreadHelper.CheckAccess();

        public static void ThrowIfNotOnUIThread([System.Runtime.CompilerServices.CallerMemberName] string callerMemberName = "") => Microsoft.VisualStudio.Shell.ThreadHelper.ThrowIfNotOnUIThread(callerMemberName);

        /// <summary>
        /// The same factory as the static JoinableTaskFactory, exposed through an instance member.
        /// </summary>
        public Microsoft.VisualStudio.Threading.JoinableTaskFactory JTF => JoinableTaskFactory;

        bool IThreadHelper.CheckAccess() => CheckAccess();

        public void Run(Func<Task> asyncMethod) => CompleteSynchronously(asyncMethod);

        public T Run<T>(Func<Task<T>> asyncMethod) => CompleteSynchronously(asyncMethod);

        public void FileAndForget(Task task, string faultEventName) => Microsoft.VisualStudio.Shell.VsTaskLibraryHelper.FileAndForget(task, faultEventName);

        public void CompleteSynchronously(Func<Task> asyncMethod)
        {
            // The shell factory is wrapped so main-thread work is scheduled at UI-thread normal
            // priority. jtf.Run then blocks until the delegate's task completes and rethrows its
            // exception.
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

        /// <summary>
        /// Wraps the factory's main-thread awaitable in the IAwaitable abstraction, so callers that
        /// await it resume on the UI thread.
        /// </summary>
        public IAwaitable SwitchToMainThreadAsync()
        {
            var jtf = Microsoft.VisualStudio.Shell.ThreadHelper.JoinableTaskFactory;

            return new MainThreadAwaitable(jtf.SwitchToMainThreadAsync());
        }

        /// <summary>
        /// Acts as both awaitable and awaiter. GetAwaiter returns itself, and each awaiter member
        /// forwards to the JoinableTaskFactory awaiter obtained once in the constructor.
        /// </summary>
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
