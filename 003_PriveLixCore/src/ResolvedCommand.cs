using ManagedSVN;
using System.Windows.Forms;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class ResolvedCommand : TortoiseMultiCommand
    {
        protected override bool IsApplicableForTarget(Target target)
        {
            RawStatus rawStatus = Context.StatusProvider.GetStatus(target.Path).RawStatus;
            return rawStatus.TextStatus == WcStatusKind.Conflicted || rawStatus.PropStatus == WcStatusKind.Conflicted;
        }
    }
}
