namespace PriveLix.Core {
	public class UnLockCommand : TortoiseMultiCommand {
		protected override bool IsApplicableForTarget(Target target) {
			int n = this.Context.StatusProvider.GetLocksCount(target.Path);
			return n > 0;
		}
	}
}
