/*
 * Its only role is its text, which always shows the coordinator's working-copy root URL. Executing
 * it does nothing.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core {
	public class WCRootURLCommand : VisualStudioCommand {
		public WCRootURLCommand(CommandContext ctx)
			: base(ctx) {
		}

		public override void Exec() {}

		public override CommandStatus GetStatus() {
			return CommandStatus.Enabled;
		}

		public override string GetText() {
			return this.Context.Coordinator.WCRootURL;
		}
	}
}
