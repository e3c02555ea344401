using PriveLix.VS.Interface;
using PriveLix.Utils;

namespace PriveLix.Core
{
	public class BlameCommand : TortoiseVirtualSingleCommand
	{
		protected override string CommandNamePattern
		{
			get { return "&Blame{0}..."; }
		}

		protected override bool IsApplicableForTarget(Target target)
		{
			if (target.Kind != TargetKind.Unversioned)
				return false;

			return base.IsApplicableForTarget(target);
		}
	}
}
