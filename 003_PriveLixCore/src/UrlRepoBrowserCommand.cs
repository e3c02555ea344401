using PriveLix.TSVN;
using PriveLix.VS.Interface;
using ManagedSVN;

namespace PriveLix.Core
{
	public class UrlRepoBrowserCommand : TortoiseSingleCommand
	{
		protected override bool IsApplicableForTarget(Target target)
		{
			return true;
		}
	}
}
