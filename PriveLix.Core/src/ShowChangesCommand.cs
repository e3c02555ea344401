/*
 * A command that shows a file's changes: it uses the internal diff when it can, and otherwise falls back to
 * TortoiseSVN.
 */
using System.Windows.Forms;
using PriveLix.VS.Interface;
using PriveLix.Utils;
using PriveLix.UI;
using PriveLix;
using PriveLix.TSVN;
using ManagedSVN;

namespace PriveLix.Core {
    public class ShowChangesCommand : TortoiseVirtualSingleCommand {
        public ShowChangesCommand(CommandContext ctx, ICommandTargetProvider targetProvider, IInternalDiffCommandExecutor internalDiffCommandExecutor)
            : base(ctx.TortoiseSvn.Diff, ctx, targetProvider, false)
        {
            InternalDiffCommandExecutor = internalDiffCommandExecutor;
        }

        protected readonly IInternalDiffCommandExecutor InternalDiffCommandExecutor;

        /// <summary>
        /// Only the first target is used. Its path has its case corrected before the internal diff
        /// check, and the base command runs when the internal diff is not used.
        /// </summary>
        public override void Exec() {
            Target target = TargetProvider.GetTargets()[0];
            string path = FileNameCaseResolver.CorrectPath(target.Path);
            if (UseInternalDiff(path)) {
                ShowInternalDiffForTarget(path);
                return;
            }
            base.Exec();
        }

        protected virtual void ShowInternalDiffForTarget(string path) {
            InternalDiffCommandExecutor.ShowDiff(path);
        }

        /// <summary>
        /// A file target opens a diff. Any other target opens a repository status for its path.
        /// </summary>
        protected override void ExecTortoise() {
            Target[] targets = TargetProvider.GetTargets();
            if (targets[0].Kind == TargetKind.File) {
                Exec(Context.TortoiseSvn.Diff(targets[0].Path), false);
                return;
            }
            Exec(Context.TortoiseSvn.RepoStatusSync(new string[] { targets[0].Path }), true);
        }

        /// <summary>
        /// The label depends on the first target's kind. The {0} slot is left for the caller to
        /// fill.
        /// </summary>
        protected override string CommandNamePattern {
            get {
                Target[] targets = TargetProvider.GetTargets();
                if (targets[0].Kind == TargetKind.File) {
                    return "&Show Differences{0}";
                }
                return "&Show Changes{0}";
            }
        }

        /// <summary>
        /// The option is checked first, so the executor is asked about the path only when the
        /// internal diff is enabled.
        /// </summary>
        bool UseInternalDiff(string path) {
            return Context.OptionsAccessor.IsInternalDiffEnabled() && InternalDiffCommandExecutor.IsDiffAvailable(path);
        }
    }
}
