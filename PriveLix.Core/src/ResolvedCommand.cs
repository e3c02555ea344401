/*
 * Marks conflicts resolved through the resolve action the base class receives from the context,
 * offered only for targets whose text or property status is Conflicted.
 */
using ManagedSVN;
using System.Windows.Forms;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class ResolvedCommand : TortoiseMultiCommand
    {
        public ResolvedCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx.TortoiseSvn.ResolveSync, ctx, targetProvider)
        {
        }

        protected override bool IsApplicableForTarget(Target target)
        {
            RawStatus rawStatus = Context.StatusProvider.GetStatus(target.Path).RawStatus;
            return rawStatus.TextStatus == WcStatusKind.Conflicted || rawStatus.PropStatus == WcStatusKind.Conflicted;
        }
    }
}
