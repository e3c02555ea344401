/*
 * Exposes a JoinableTaskFactory, an access check, blocking runs of async delegates with or without
 * a result, and a way to start a task under a named fault event.
 */
using System;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Threading;

namespace PriveLix.VS.Interface
{
    // The host's main-thread helper (implemented by PriveLix.VS.ThreadHelperAdapter).
    public interface IThreadHelper
    {
        JoinableTaskFactory JTF { get; }

        bool CheckAccess();

        void Run(Func<Task> asyncMethod);

        T Run<T>(Func<Task<T>> asyncMethod);

        void FileAndForget(Task task, string faultEventName);
    }
}
