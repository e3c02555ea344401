/*
 * Offers the command only for unversioned targets and hands the whole selection to the delete
 * executor, with the main window as owner.
 */
using ManagedSVN;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    /// <summary>
    /// Moves the selected unversioned items to the Recycle Bin.
    /// </summary>
    public class DeleteUnversionedItemCommand : TargettedCommand
    {
        public DeleteUnversionedItemCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx, targetProvider)
        {
        }

        public override void Exec()
        {
            DeleteUnversionedItemExecutor.Delete(Context.VisualStudio.GetMainWindow(), Target.ToPathArray(TargetProvider.GetTargets()));
        }

        protected override bool IsApplicableForTarget(Target target)
        {
            // An item counts only when its text status is Unversioned; its property status is not
            // looked at.
            return Context.StatusProvider.GetStatus(target.Path).RawStatus.TextStatus == WcStatusKind.Unversioned;
        }

        protected override bool IsMultiSelectionSupported()
        {
            return true;
        }
    }
}
