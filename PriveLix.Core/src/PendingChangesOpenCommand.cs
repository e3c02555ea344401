/*
 * Opens the selected pending-change files. Each target is handled on its own. A file whose node
 * status is Deleted is shown as a diff in a modal, cancellable progress operation, but only when
 * the internal diff executor reports a diff as available, because such a file cannot simply be
 * opened. Every other file is opened as a document. Folders are not applicable, and unknown target
 * kinds throw.
 */
using System;
using PriveLix.Subversion;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using WcStatusKind = ManagedSVN.WcStatusKind;

namespace PriveLix.Core
{
    public class PendingChangesOpenCommand : AllTargettedCommand
    {
        public PendingChangesOpenCommand(CommandContext ctx, ICommandTargetProvider targetProvider) : base(ctx, targetProvider)
        {
        }

        public override void Exec()
        {
            var targets = TargetProvider.GetTargets();

            foreach (var target in targets)
            {
                // The case is corrected first, so the status lookup, the diff check and the open
                // call all use the same path.
                var path = FileNameCaseResolver.CorrectPath(target.Path);
                var rawStatus = Context.StatusProvider.GetStatus(path).RawStatus;

                if (target.Kind == TargetKind.File &&
                    rawStatus.NodeStatus == WcStatusKind.Deleted &&
                    Context.InternalDiffCommandExecutor.IsDiffAvailable(path))
                {
                    // The view model is disposed once ModalOperationSite.Execute returns for this
                    // target, before the loop moves to the next one.
                    using (var viewModel = new OperationStatusViewModel("Show Differences", true, "Cancelling..."))
                    {
                        var statusView = Context.UIFactory.CreateOperationStatusView(viewModel);
                        ModalOperationSite.Execute((site, cancellationToken) => Context.InternalDiffCommandExecutor.ShowDiffAsync(site, path, cancellationToken),
                            statusView, viewModel, Context.VisualStudio, ProgressDialogDelay.Short);
                    }
                }
                else
                {
                    // Also reached for deleted files with no available diff, which are passed to
                    // OpenDocument unchanged.
                    Context.VisualStudio.OpenDocument(path);
                }
            }
        }

        protected override bool IsApplicableForTarget(Target target)
        {
            switch (target.Kind)
            {
                case TargetKind.File:
                    return true;
                case TargetKind.Folder:
                    return false;
                default:
                    // Only File and Folder are expected; any other kind throws.
                    throw new InvalidOperationException();
            }
        }

        protected override bool IsMultiSelectionSupported()
        {
            return true;
        }
    }
}
