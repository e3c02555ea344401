/*
 * Base for a command that shows what changed for the first selected target: differences for a
 * file, changes for a folder. Exec prefers the in-process diff when the option is enabled and the
 * executor reports a diff for the case-corrected path, running it through a modal operation site
 * with a cancellable progress view; otherwise it defers to the base Exec. ExecTortoise launches
 * the matching TortoiseSVN action.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PriveLix.TSVN;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public abstract class AbstractShowChangesCommand : TortoiseSvnVirtualSingleCommand
    {
        protected AbstractShowChangesCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx.TortoiseSvn.Diff, ctx, targetProvider, false)
        {
        }

        protected override string CommandNamePattern
        {
            get
            {
                Target[] targets = TargetProvider.GetTargets();
                // Only the first target decides the label, and any kind other than file or folder
                // throws, so the provider has to supply at least one such target.
                switch (targets[0].Kind)
                {
                    case TargetKind.File:
                        return "&Show Differences{0}";

                    case TargetKind.Folder:
                        return "&Show Changes{0}";

                    default:
                        throw new InvalidOperationException();
                }
            }
        }

        protected abstract Task ShowInternalDiffForTargetAsync(IOperationExecutorSite site, string path, CancellationToken cancellationToken);

        public override void Exec()
        {
            Target target = this.TargetProvider.GetTargets()[0];
            string path = FileNameCaseResolver.CorrectPath(target.Path);

            // Both checks are needed: the option can be on while the internal diff still cannot
            // handle this particular path.
            if (this.Context.OptionsAccessor.IsInternalDiffEnabled() && this.Context.InternalDiffCommandExecutor.IsDiffAvailable(path))
            {
                using (OperationStatusViewModel model = new OperationStatusViewModel("Show Differences", true, "Cancelling..."))
                {
                    IOperationStatusView view = this.Context.UIFactory.CreateOperationStatusView(model);
                    // The lambda captures the corrected path; the modal site supplies the progress
                    // site and cancellation token and gets the 250 ms Short delay.
                    ModalOperationSite.Execute((site, ct) => ShowInternalDiffForTargetAsync(site, path, ct), view, model, this.Context.VisualStudio, ProgressDialogDelay.Short);
                }
            }
            else
            {
                base.Exec();
            }
        }

        protected override void ExecTortoise()
        {
            Target[] targets = TargetProvider.GetTargets();
            if (targets[0].Kind == TargetKind.File)
            {
                // A file opens a TortoiseSVN diff; a folder opens a repository status check for
                // that folder, with true instead of false as the second argument.
                InvokeTortoiseExecutor(Context.TortoiseSvn.Diff(targets[0].Path), false);
            }
            else
            {
                InvokeTortoiseExecutor(Context.TortoiseSvn.RepoStatusSync(new string[] { targets[0].Path }), true);
            }
        }
    }
}
