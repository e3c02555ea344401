/*
 * Starts a Tortoise executor for the provider's target after saving all documents, without waiting
 * for it to end; unlike the modal variant, no status suppression, file-change tracking or message
 * loop surrounds the run.
 */
using PriveLix.VS.Interface;
using PriveLix.TSVN;

namespace PriveLix.Core
{
    public class TortoiseModelessCommand : VisualStudioCommand
    {
        private ICommandTargetProvider targetProvider;
        public delegate ITortoiseExecutor Executor(string path);
        private Executor executor;
        public TortoiseModelessCommand(Executor executor, CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx)
        {
            this.targetProvider = targetProvider;
            this.executor = executor;
        }

        /// <summary>
        /// These protected accessors let subclasses reuse the provider and executor delegate when
        /// they override Exec or GetStatus.
        /// </summary>
        protected ICommandTargetProvider TargetProvider
        {
            get { return targetProvider; }
        }

        protected Executor TortoiseExecutor
        {
            get { return executor; }
        }

        public override void Exec()
        {
            //Save before running
            if (!Context.VisualStudio.SaveAll())
                return;

            // Start is called and the executor is not kept, so nothing here observes when the
            // Tortoise process ends.
            executor(TargetProvider.Target).Start();
        }

        public override CommandStatus GetStatus()
        {
            //Restricted by VS
            if (base.GetStatus() != CommandStatus.Enabled || !TargetProvider.Available)
                return CommandStatus.Invisible;

            //We need repository information
            switch (Context.StatusProvider.GetStatus(targetProvider.Target))
            {
                // Same visibility rule as the modal command: only Unknown and Ignored hide it.
                case VisualStatus.Unknown:
                case VisualStatus.Ignored:
                    return CommandStatus.Invisible;
                default:
                    return CommandStatus.Enabled;
            }
        }
    }
}
