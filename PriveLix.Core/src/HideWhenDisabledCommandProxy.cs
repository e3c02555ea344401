/*
 * Wraps a command so that a Disabled status is reported as Invisible, hiding the command instead
 * of greying it out. Every other call is passed straight to the wrapped command.
 */
namespace PriveLix.Core {
    using PriveLix.VS.Interface;

    public class HideWhenDisabledCommandProxy : IVisualStudioCommand {
        /// <summary>
        /// The wrapped command, set once in the constructor and used for every call.
        /// </summary>
        private IVisualStudioCommand baseCommand;

        public HideWhenDisabledCommandProxy(IVisualStudioCommand baseCommand) {
            this.baseCommand = baseCommand;
        }

        public CommandStatus GetStatus() {
            CommandStatus status = this.baseCommand.GetStatus();
            // Only Disabled is changed; Enabled, Invisible and any other status pass through
            // unchanged.
            if (status == CommandStatus.Disabled) {
                return CommandStatus.Invisible;
            } else {
                return status;
            }
        }

        public bool IsLatched() {
            return this.baseCommand.IsLatched();
        }

        public bool IsLicensed() {
            return this.baseCommand.IsLicensed();
        }

        public string GetText() {
            return this.baseCommand.GetText();
        }

        public void Exec() {
            baseCommand.Exec();
        }
    }
}
