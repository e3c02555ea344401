/*
 * Forwards each message to a replaceable current state object and lets that state hand over to a
 * successor while it is still handling the message. The replaced state is disposed later. When no
 * state is set, the State getter calls the subclass's ToInitialState and returns whatever state
 * holds afterwards.
 */
using System;
using PriveLix.Utils;

namespace PriveLix.Core
{
    public abstract class FileOperationsControllerBase : IFileOperationsController, IDisposable
    {
        private IFileOperationsController state;
        private IFileOperationsController oldState;

        public abstract void ToInitialState();

        public void ProcessMessage(IMessage message)
        {
            // A state may assign State while handling the message, so disposing the replaced state
            // is put off until the call has returned.
            using (var finallyExecutor = new SafeFinallyExecutor(DisposeOldState))
            {
                this.State.ProcessMessage(message);
                finallyExecutor.Exec();
            }
        }

        protected IFileOperationsController State
        {
            private get
            {
                DisposeOldState();
                if (state == null)
                    ToInitialState();
                return state;
            }
            set
            {
                // Only one replaced state is kept, and any earlier one is disposed before it is
                // overwritten.
                DisposeOldState();
                oldState = state;
                state = value;
            }
        }

        private void DisposeOldState()
        {
            if (oldState is IDisposable disposableState)
            {
                disposableState.Dispose();
                oldState = null;
            }
        }

        public void Dispose()
        {
            DisposeOldState();
            if (state is IDisposable disposableState)
            {
                disposableState.Dispose();
                state = null;
            }
        }
    }
}
