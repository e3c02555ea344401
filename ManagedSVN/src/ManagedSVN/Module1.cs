using System;

namespace ManagedSVN
{
    /// <summary>
    /// Helpers the client calls around its worker exchanges. The Subversion library (and APR)
    /// lives in the worker process only, so these work on the reply stream and the error codes.
    /// </summary>
    internal static class Module1
    {
        /// <summary>
        /// Reads the terminator that ends the payload of every success reply and checks that it is
        /// ipc_resp_success_terminator (1).
        /// </summary>
        public static void InvokeWorkerDebug(WorkerProcess worker)
        {
            int end = worker.ReadInt32();
            if (end != (int)IpcResponse.ipc_resp_success_terminator)
                throw new UnknownIpcCodeException(end);
        }

        public static bool IsUnversionedErrorCode(int code)
        {
            switch ((ErrorCode)code)
            {
                case ErrorCode.WC_NOT_WORKING_COPY:
                case ErrorCode.ENTRY_NOT_FOUND:
                case ErrorCode.WC_PATH_NOT_FOUND:
                case ErrorCode.UNVERSIONED_RESOURCE:
                    return true;
            }
            return false;
        }

        public static bool IsUpgradeRequiredErrorCode(int code)
        {
            return (ErrorCode)code == ErrorCode.WC_UPGRADE_REQUIRED;
        }

        public static bool IsCleanupRequiredErrorCode(int code)
        {
            return (ErrorCode)code == ErrorCode.WC_CLEANUP_REQUIRED;
        }

        /// <summary>
        /// The cancel handle a request sends: 0 without a canceler, else the canceler's event
        /// duplicated into the worker, which fails the request with CANCELLED once it is set.
        /// Under Mono, where no handle can enter another process, Win32.DuplicateHandle gives a
        /// cancel id instead and signals the worker with a file (see PriveLix.Utils.Win32).
        /// </summary>
        public static IntPtr CallbackHandleFromCanceler(Canceler canceler, WorkerProcess worker)
        {
            if (canceler == null)
                return IntPtr.Zero;
            return worker.DuplicateHandle(canceler.CancelEvent.SafeWaitHandle.DangerousGetHandle());
        }
    }
}
