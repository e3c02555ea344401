/*
 * Gates and runs a whole-file revert: GetStatus adds the executor's availability flag on top of
 * the base command's status, the target must be a single file, and Exec hands the revert to the
 * injected executor.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    /// <summary>
    /// Reverts the whole text of the active document to its pristine copy through quick diff.
    /// </summary>
    internal class QuickDiffRevertFileCommand : TargettedCommand
    {
        private readonly IQuickDiffCommandExecutor commandExecutor;

        public QuickDiffRevertFileCommand(CommandContext ctx, ICommandTargetProvider targetProvider, IQuickDiffCommandExecutor commandExecutor)
            : base(ctx, targetProvider)
        {
            this.commandExecutor = commandExecutor;
        }

        public override CommandStatus GetStatus()
        {
            var status = base.GetStatus();
            // A status other than Enabled from the base is returned unchanged, so the executor is
            // asked about availability only once the base allows the command.
            if (status != CommandStatus.Enabled)
                return status;

            if (!commandExecutor.IsRevertAllFileAvailable)
                return CommandStatus.Disabled;

            return CommandStatus.Enabled;
        }

        public override void Exec()
        {
            commandExecutor.RevertAllFile();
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
