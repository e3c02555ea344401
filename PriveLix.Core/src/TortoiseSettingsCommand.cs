/*
 * Opens the TortoiseSVN settings window without any targets, because its provider returns an empty
 * array. Its status is always enabled.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core {
	public class TortoiseSettingsCommand : TortoiseCommand {
		public TortoiseSettingsCommand(CommandContext ctx) : base(ctx, new DummyProvider()) {}

		protected override void ExecTortoise() {
			// Start runs what ShowSettings returns, and no target path is involved.
			this.Context.TortoiseSvn.ShowSettings().Start();
		}

		public override CommandStatus GetStatus() {
			return CommandStatus.Enabled;
		}

		protected override bool IsMultiSelectionSupported() {
			return false;
		}

		class DummyProvider : ICommandTargetProvider {
			public Target[] GetTargets() {
				return new Target[0];
			}
		}
	}
}
