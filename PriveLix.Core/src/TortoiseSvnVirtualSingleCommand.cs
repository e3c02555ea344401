/*
 * Base for TortoiseSVN commands that accept a multiple selection for visibility and caption but
 * run on the first target only, in a mode fixed at construction. Visibility and menu text come
 * from VirtualSingleHelper, fed with the full target list and the subclass's name pattern.
 */
using PriveLix.TSVN;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public abstract class TortoiseSvnVirtualSingleCommand : TortoiseSvnCommand
    {
        private readonly TortoiseSvnExecutorFactoryDelegate executorFactory;
        private readonly bool modal;
        public TortoiseSvnVirtualSingleCommand(TortoiseSvnExecutorFactoryDelegate executor,
            CommandContext ctx, ICommandTargetProvider targetProvider, bool modal)
            : base(ctx, targetProvider)
        {
            executorFactory = executor;
            this.modal = modal;
        }

        protected TortoiseSvnExecutorFactoryDelegate TortoiseExecutor
        {
            get { return executorFactory; }
        }

        protected override void ExecTortoise()
        {
            InvokeTortoiseExecutor(executorFactory(TargetProvider.GetTargets()[0].Path), modal);
        }

        protected override bool IsMultiSelectionSupported()
        {
            return true;
        }
        
        public override CommandStatus GetStatus()
        {
            // Any base state other than Enabled hides the command entirely rather than greying it
            // out.
            if (base.GetStatus() != CommandStatus.Enabled)
                return CommandStatus.Invisible;

            var targets = TargetProvider.GetTargets();
            return VirtualSingleHelper.GetStatus(targets);
        }

        public override string GetText()
        {
            Target[] targets = TargetProvider.GetTargets();
            // An empty selection yields an empty caption without consulting the pattern.
            if (targets.Length == 0)
                return string.Empty;

            return VirtualSingleHelper.GetVirtualSingleCommandName(targets, CommandNamePattern);
        }

        protected abstract string CommandNamePattern { get; }

        public delegate ITortoiseSvnExecutor TortoiseSvnExecutorFactoryDelegate(string path);
    }
}
