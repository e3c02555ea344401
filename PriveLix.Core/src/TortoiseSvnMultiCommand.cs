/*
 * A TortoiseSVN command that passes the paths of every selected target to an executor factory in
 * one call and always runs the result inside the modal wrapper.
 */
using PriveLix.TSVN;
using PriveLix.UI;

namespace PriveLix.Core
{
    public class TortoiseSvnMultiCommand : TortoiseSvnCommand
    {
        private readonly TortoiseSvnExecutorFactoryDelegate executorFactory;

        public TortoiseSvnMultiCommand(
            TortoiseSvnExecutorFactoryDelegate executorFactory, 
            CommandContext ctx, 
            ICommandTargetProvider targetProvider)
            : base(ctx, targetProvider)
        {
            this.executorFactory = executorFactory;
        }

        protected override void ExecTortoise()
        {
            InvokeTortoiseExecutor(executorFactory(TargetProvider.GetTargets().ToPathArray()), true);
        }

        protected override bool IsMultiSelectionSupported()
        {
            return true;
        }

        /// <summary>
        /// Receives all target paths at once, in the order GetTargets returns them.
        /// </summary>
        public delegate ITortoiseSvnExecutor TortoiseSvnExecutorFactoryDelegate(string[] pathList);
    }
}
