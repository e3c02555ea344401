/*
 * Runs TortoiseSVN commands on the whole selection at once. The executor delegate receives the
 * paths of all selected targets and returns the ITortoiseExecutor that Exec runs.
 * ReleaseLockCommand supplies the TortoiseSvn unlock call as its executor and limits itself to
 * targets that hold locks.
 */
using System.Windows.Forms;
using ManagedSVN;
using PriveLix;
using PriveLix.Core;
using PriveLix.TSVN;
using PriveLix.UI;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class TortoiseMultiCommand : TortoiseCommand 
    {
        public delegate ITortoiseExecutor Executor(string[] pathList);
        private Executor executor;

        public TortoiseMultiCommand(Executor executor, CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx, targetProvider) 
        {
            this.executor = executor;
        }

        protected override void ExecTortoise() 
        {
            Exec(executor(Target.ToPathArray(TargetProvider.GetTargets())), true);
        }

	    protected override bool IsMultiSelectionSupported()
	    {
	        return true;
	    }
	}

    public class ReleaseLockCommand : TortoiseMultiCommand 
    {
        public ReleaseLockCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx.TortoiseSvn.UnLockSync, ctx, targetProvider)
        {
        }

        protected override bool IsApplicableForTarget(Target target)
        {
            if (!base.IsApplicableForTarget(target)) return false;
            // A target qualifies only if the base check passes and the status provider reports at
            // least one lock for its path.
            int locksCount = Context.StatusProvider.GetLocksCount(target.Path);
            return locksCount > 0;
        }

        protected override bool IsMultiSelectionSupported()
        {
            return true;
        }
    }
}
