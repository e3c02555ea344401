/*
 * Adds the selected paths to the Subversion ignore list. Exec passes the paths of all current
 * targets in one call, and a target counts as applicable only while its node status is
 * Unversioned.
 */
using ManagedSVN;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class AddToIgnoreListCommand : AllTargettedCommand
    {
        public AddToIgnoreListCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx, targetProvider)
        {
        }

        #region VisualStudioCommand Members

        public override void Exec()
        {
            string[] targetPaths = Target.ToPathArray(TargetProvider.GetTargets());
            AddToIgnoreListExecutor.AddToIgnoreList(targetPaths);
        }

        protected override bool IsApplicableForTarget(Target target)
        {
            // Any status other than Unversioned makes the target not applicable, and that includes
            // a path that is already Ignored, since that is a separate status kind.
            return Context.StatusProvider.GetStatus(target.Path).RawStatus.NodeStatus == WcStatusKind.Unversioned;
        }

        protected override bool IsMultiSelectionSupported()
        {
            return true;
        }

        #endregion
    }
}
