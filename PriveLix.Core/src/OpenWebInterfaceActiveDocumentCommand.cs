/*
 * Narrows the web-interface command to a single file and supplies a line number. The line is read
 * from the active editor's caret and converted with the quick-diff executor's MapLineToOriginal
 * before the base builds the viewer URL.
 */
using System;
using System.Threading;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class OpenWebInterfaceActiveDocumentCommand : OpenWebInterfaceCommand
    {
        public OpenWebInterfaceActiveDocumentCommand(CommandContext ctx, ICommandTargetProvider targetProvider, IOpenWebInterfaceExecutor executor)
            : base(ctx, targetProvider, executor)
        {
        }

        protected override int? GetLineNumber(CancellationToken cancellationToken)
        {
            try
            {
                var textManager = Context.VisualStudio.TextManager;
                var activeView = textManager.GetActiveView();
                // With no active view or no buffer, or after any logged exception, the method
                // returns 0 instead of the base's null, so a number is still passed to
                // ResolveWebViewerURL.
                if (activeView is null)
                    return 0;

                var caretPosition = textManager.GetCaretPosition(activeView);

                var buffer = textManager.GetBufferForView(activeView);
                if (buffer is null)
                    return 0;

                // The caret line is mapped through MapLineToOriginal rather than used directly.
                return Context.QuickDiffCommandExecutor.MapLineToOriginal(buffer, caretPosition.Line, cancellationToken);
            }
            catch (Exception exception)
            {
                Log.ReportException(exception);
            }

            return 0;
        }

        protected override bool IsApplicableForTarget(Target target)
        {
            switch (target.Kind)
            {
                case TargetKind.File:
                    return base.IsApplicableForTarget(target);
                case TargetKind.Folder:
                    return false;
                default:
                    // Only File and Folder kinds are expected, so any other kind throws.
                    throw new InvalidOperationException();
            }
        }

        protected override bool IsMultiSelectionSupported()
        {
            // Unlike the base, this command does not support multi-selection.
            return false;
        }
    }
}
