/*
 * Base for commands that run one tool action for the whole selection. ExecTortoise passes only the
 * first filtered target's path to the Executor delegate, then runs the returned executor modally
 * or directly, as chosen at construction. The enabled state and the menu text both come from
 * VirtualSingleHelper, working over all targets.
 */
using System;

using PriveLix.VS.Interface;
using PriveLix.TSVN;

namespace PriveLix.Core {
    /// <summary>
    /// PriveLix variant of TortoiseSVN command supporting and multi-target selections (multiple selected
    /// items/projects/solution)
    /// </summary>
    public abstract class TortoiseVirtualSingleCommand : TortoiseCommand {
        public delegate ITortoiseExecutor Executor(string path);

        private Executor executor;
        private bool modal;

        protected abstract string CommandNamePattern {
            get;
        }

        public TortoiseVirtualSingleCommand(Executor executor, CommandContext ctx, ICommandTargetProvider targetProvider, bool modal)
            : base(ctx, targetProvider) {
            this.executor = executor;
            this.modal = modal;
        }

        protected Executor TortoiseExecutor {
            get { return executor; }
        }

        protected override void ExecTortoise() {
            Exec(executor(TargetProvider.GetTargets()[0].Path), modal);
        }

        protected override bool IsMultiSelectionSupported() {
            return true;
        }

        public override CommandStatus GetStatus() {
            // Multi-selection is always supported here, so the inherited check gives Enabled
            // whenever the base command is enabled and at least one target remains; any other
            // result becomes UnSupported.
            if (base.GetStatus() != CommandStatus.Enabled) {
                return CommandStatus.UnSupported;
            }

            Target[] targets = TargetProvider.GetTargets();

            return VirtualSingleHelper.GetStatus(targets);
        }

        public override string GetText() {
            Target[] targets = TargetProvider.GetTargets();
            // With no targets the text is empty and the helper is not called.
            if (targets.Length == 0) {
                return String.Empty;
            }

            return VirtualSingleHelper.GetVirtualSingleCommandName(targets, CommandNamePattern);
        }
    }
}
