/*
 * Runs a state machine for file operations: each incoming message goes to the current state
 * object, and the concrete controller swaps states through its To* methods. The state is created
 * lazily on first use through ToInitialState. A replaced state is kept as the old state and
 * disposed only on the next state access or after the running message finishes, so a state that
 * triggers a transition from inside its own handling is not disposed while it is still running.
 */
using System;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{

    public abstract class FileOpAutomaton : IFileOperationsController, IDisposable
    {
        private IFileOperationsController state;
        private IFileOperationsController oldState;

        public abstract void ToInitialState();

        public void ProcessMessage(IMessage message)
        {
            Exception exception = null;
            try
            {
                State.ProcessMessage(message);
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            finally
            {
                // The old-state cleanup runs after every message, whether or not the state threw,
                // and the caught exception is handed over along with it.
                Utils.SafeFinallyExecutor.Finally(DisposeOldState, exception);
            }
        }

        protected IFileOperationsController State
        {
            get
            {
                DisposeOldState();
                // A null state, on first use or after Dispose, is rebuilt by the subclass, whose
                // ToInitialState is expected to assign State.
                if (state == null)
                {
                    Init();
                }
                return state;
            }
            set
            {
                // Any state still pending from an earlier switch is disposed first, so at most one
                // replaced state waits at a time.
                DisposeOldState();
                oldState = state;
                state = value;
            }
        }

        private void DisposeOldState()
        {
            IDisposable disposable = oldState as IDisposable;
            // A state that is not disposable stays referenced until the next switch overwrites it.
            if (disposable != null)
            {
                disposable.Dispose();
                oldState = null;
            }
        }

        public void Dispose()
        {
            DisposeOldState();
            IDisposable disposable = state as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
                state = null;
            }
        }

        private void Init()
        {
            ToInitialState();
        }
    }

    public class FileOperationsController : FileOpAutomaton
    {
        public FileOperationsController(IFileOperationsExecutor executor, ILogger logger)
        {
            Executor = executor;
            Logger = logger;
            OptionsAccessor = new OptionsAccessor();
        }

        public IFileOperationsExecutor Executor { get; private set; }
        public ILogger Logger { get; private set; }
        public IOptionsAccessor OptionsAccessor { get; private set; }

        /// <summary>
        /// Every transition hands the new state this controller, giving it access to Executor,
        /// Logger, OptionsAccessor and the further transitions.
        /// </summary>
        public override void ToInitialState()
        {
            State = new InitialState(this);
        }

        public virtual void ToAsyncProcErrorState()
        {
            State = new AsyncProcErrorState(this);
        }

        public virtual void ToRemovingState(params NodeWithMember[] nodes)
        {
            State = new RemovingState(this, nodes);
        }

        public virtual void ToDroppingToState(String[] sourcePaths)
        {
            State = new DroppingToState(this, sourcePaths);
        }

        public virtual void ToDraggingFromState()
        {
            State = new DraggingFromState(this);
        }

        public virtual void ToRenamingDir(String targetPath)
        {
            State = new RenamingDirState(this, targetPath);
        }

        public virtual void ToPastingState()
        {
            State = new PastingState(this);
        }

        public virtual void ToSavingAsState(string[] sources)
        {
            State = new SavingAsState(this, sources);
        }

        public virtual void ToProjectLoadingState()
        {
            State = new ProjectLoadingState(this);
        }

        public virtual void ToProjectWalkingInInitialState()
        {
            State = new ProjectWalkingInInitialState(this);
        }

        public virtual void ToProjectWalkingInLoadingState()
        {
            State = new ProjectWalkingInLoadingState(this);
        }
    }
}
