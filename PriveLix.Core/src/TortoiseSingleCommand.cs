/*
 * Runs a Tortoise action on a single target. The delegate builds an executor from a path, and
 * ExecTortoise passes that executor and the modal flag to the base Exec.
 */
using PriveLix.TSVN;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class TortoiseSingleCommand: TortoiseCommand
    {
        private Executor executor;
        private bool modal;

        public delegate ITortoiseExecutor Executor(string path);

        public TortoiseSingleCommand(Executor executor, CommandContext ctx, ICommandTargetProvider targetProvider, bool modal)
            : base(ctx, targetProvider)
        {
            this.executor = executor;
            this.modal = modal;
        }
        
        protected Executor TortoiseExecutor
        {
        	get { return executor; }
        }

        protected override void ExecTortoise()
        {
            // Only the first target's path goes to the delegate, and multi-selection is declared
            // unsupported below.
            Exec(executor(TargetProvider.GetTargets()[0].Path), modal);
        }

        protected override bool IsMultiSelectionSupported()
        {
            return false;
        }
    }
}
