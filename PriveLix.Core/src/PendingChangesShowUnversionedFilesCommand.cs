using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    /// <summary>
    /// Toggle button of the Pending Changes window that shows or hides unversioned files.
    /// </summary>
    public class PendingChangesShowUnversionedFilesCommand : VisualStudioCommand
    {
        private readonly IPendingChangesCommandExecutor executor;

        public PendingChangesShowUnversionedFilesCommand(CommandContext ctx, IPendingChangesCommandExecutor executor)
            : base(ctx)
        {
            this.executor = executor;
        }

        public override void Exec()
        {
            executor.SetShowUnversionedFilesEnabled(!executor.IsShowUnversionedFilesEnabled());
        }

        public override bool IsLatched()
        {
            return executor.IsShowUnversionedFilesEnabled();
        }
    }
}
