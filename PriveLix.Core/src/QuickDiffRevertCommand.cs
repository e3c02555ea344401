/*
 * Reverts a changed block, or the current selection, in one file by calling an injected
 * IQuickDiffCommandExecutor. GetStatus can only narrow the base result. It passes on any status
 * that is not Enabled, and it returns UnSupported when the executor reports that revert is
 * unavailable.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core 
{
    internal class QuickDiffRevertCommand : TargettedCommand
    {
    	private readonly IQuickDiffCommandExecutor commandExecutor;

        public QuickDiffRevertCommand(CommandContext ctx, ICommandTargetProvider targetProvider, IQuickDiffCommandExecutor commandExecutor)
            : base(ctx, targetProvider)
        {
        	this.commandExecutor = commandExecutor;
        }
        
		public override CommandStatus GetStatus()
		{
			var status = base.GetStatus();
			if (status != CommandStatus.Enabled)
				return status;

			if (!commandExecutor.IsRevertAvailable)
				return CommandStatus.UnSupported;
				
			return CommandStatus.Enabled;
		}

        public override void Exec()
        {
            commandExecutor.RevertChangedBlock();
        }

        public override string GetText()
        {
            // The menu label follows the executor's selection state, and the ampersand makes V the
            // access key.
            if (commandExecutor.HasSelection)
                return "Re&vert Selection";
            else
                return "Re&vert This Block";
        }

        protected override bool IsApplicableForTarget(Target target)
        {
            return target.Kind == TargetKind.File;
        }
        
        protected override bool IsMultiSelectionSupported()
        {
            return false;
        }
    }
}
