/*
 * Base for TortoiseSVN commands acting on one selected item: it hands the first target's path to
 * an executor factory and lets the subclass decide, per target, whether to run it modally.
 */
using PriveLix.TSVN;
using PriveLix.UI;

namespace PriveLix.Core
{
    public abstract class TortoiseSvnSingleCommand : TortoiseSvnCommand
    {
        private readonly TortoiseSvnExecutorFactoryDelegate executorFactory;

        protected TortoiseSvnSingleCommand(
            TortoiseSvnExecutorFactoryDelegate executorFactory,
            CommandContext ctx,
            ICommandTargetProvider targetProvider) 
                : base(ctx, targetProvider)
        {
            this.executorFactory = executorFactory;
        }

        protected override void ExecTortoise()
        {
            // Multi-selection is reported as unsupported, so one target is expected; an empty
            // target array would throw here and end in Exec's general error message.
            Target target = TargetProvider.GetTargets()[0];
            bool runModal = ShouldRunModal(target);
            InvokeTortoiseExecutor(executorFactory(target.Path), runModal);
        }

        protected override bool IsMultiSelectionSupported()
        {
            return false;
        }

        protected abstract bool ShouldRunModal(Target target);

        public delegate ITortoiseSvnExecutor TortoiseSvnExecutorFactoryDelegate(string path);
    }
}
