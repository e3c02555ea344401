/*
 * Menu command that adds the provider's current targets to version control under the working copy
 * root, leaving both the add and the enabled-state decision to an AddItemsExecutor built from the
 * context's logger.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class AddItemsCommand : VisualStudioCommand
    {
        private readonly ICommandTargetProvider targetProvider;
        private readonly AddItemsExecutor addItemsExecutor;

        public AddItemsCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx)
        {
            this.targetProvider = targetProvider;
            this.addItemsExecutor = new AddItemsExecutor(ctx.Logger);
        }

        #region VisualStudioCommand Members

        public override void Exec()
        {
            // Targets are read again on each run, so the paths follow the current selection.
            string[] workingCopyPaths = Target.ToPathArray(targetProvider.GetTargets());
            addItemsExecutor.AddFromSpecifiedPaths(Context.WcRootControl.GetWCRootDirectory(), workingCopyPaths);
        }

        public override CommandStatus GetStatus()
        {
            // When the base command is not enabled, this command is hidden rather than shown
            // disabled.
            if (base.GetStatus() != CommandStatus.Enabled)
                return CommandStatus.Invisible;

            Target[] targets = targetProvider.GetTargets();
            return addItemsExecutor.GetCommandStatusForTargets(targets, Context.Coordinator, Context.StatusProvider);
        }

        #endregion

    }
}
