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
                var activeView = Context.VisualStudio.TextManager.GetActiveView();
                if (activeView is null)
                    return 0;

                var caretPosition = activeView.GetCaretPosition();

                var buffer = activeView.GetTextBuffer();
                var document = buffer.Document;
                if (document is null)
                    return 0;

                return Context.QuickDiffCommandExecutor.MapLineToOriginal(document, caretPosition.Line, cancellationToken);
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
                    throw new InvalidOperationException();
            }
        }

        protected override bool IsMultiSelectionSupported()
        {
            return false;
        }
    }
}
