/*
 * Immutable pair of a command status and a latched flag. The parameterless constructor gives
 * UnSupported and unlatched as the default answer.
 */
namespace PriveLix.VS.Interface
{
    public class CommandState
    {
        public readonly CommandStatus status;
        public readonly bool isLatched;

        public CommandState()
        {
            this.status = CommandStatus.UnSupported;
            this.isLatched = false;
        }
        public CommandState( CommandStatus status,
                             bool isLatched )
        {
            this.status = status;
            this.isLatched = isLatched;
        }
    }
}
