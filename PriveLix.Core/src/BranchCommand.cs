/*
 * Runs the TortoiseSvn branch operation, always modally, and only for targets that pass both the
 * current working-copy roots' Contains check and the base class's applicability test.
 */
#region Using Directives

using System;

#endregion

namespace PriveLix.Core;

public class BranchCommand : TortoiseSvnSingleCommand
{
    public BranchCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
        : base(ctx.TortoiseSvn.Branch, ctx, targetProvider)
    {
    }

    protected override bool IsApplicableForTarget(Target target)
    {
        var wcRoots = Context.WcRootControl.GetWCRoots();
        return wcRoots.Contains(target.Path) && base.IsApplicableForTarget(target);
    }

    protected override bool ShouldRunModal(Target target)
    {
        return true;
    }
}
