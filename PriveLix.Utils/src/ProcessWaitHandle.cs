/*
 * Wraps a duplicate of the process handle, with the same access, in a SafeWaitHandle that owns it.
 * Disposing this object therefore closes only the copy, and the Process keeps its own handle.
 */
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace PriveLix.Utils
{
    public class ProcessWaitHandle : WaitHandle
    {
        public ProcessWaitHandle(SafeProcessHandle processHandle)
        {
            var currentProcessHandle = Win32.GetCurrentProcess();
            var duplicatedHandle = Win32.DuplicateHandle(
                currentProcessHandle, processHandle.DangerousGetHandle(),
                currentProcessHandle, 0, false, Win32.DUPLICATE_SAME_ACCESS);

            SafeWaitHandle = new SafeWaitHandle(duplicatedHandle, true);
        }
    }
}
