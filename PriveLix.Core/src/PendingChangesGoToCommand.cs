/*
 * Moves through the pending changes list to the next or previous changed file, with the direction
 * fixed at construction. Exec forwards to the executor. GetStatus adds the executor's
 * IsGoToAvailable check on top of the base status.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class PendingChangesGoToCommand : VisualStudioCommand
    {
        public enum Kind
        {
            NextFile,
            PreviousFile
        }

        private readonly Kind kind;
        private readonly IPendingChangesCommandExecutor executor;

        public PendingChangesGoToCommand(Kind kind, CommandContext ctx, IPendingChangesCommandExecutor executor)
            : base(ctx)
        {
            this.kind = kind;
            this.executor = executor;
        }

        public override void Exec()
        {
            // A kind value outside the two named members matches no case and does nothing.
            switch (kind)
            {
                case Kind.NextFile:
                    executor.GoToNextChangedFile();
                    break;

                case Kind.PreviousFile:
                    executor.GoToPreviousChangedFile();
                    break;
            }
        }

        public override CommandStatus GetStatus()
        {
            CommandStatus status = base.GetStatus();
            // A base status other than Enabled is returned unchanged, so the executor is consulted
            // only when the command is otherwise enabled.
            if (status != CommandStatus.Enabled)
                return status;

            if (!executor.IsGoToAvailable)
                return CommandStatus.Disabled;

            return CommandStatus.Enabled;
        }
    }
}
