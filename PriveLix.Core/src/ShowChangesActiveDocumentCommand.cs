/*
 * Shows changes for the document in the active editor frame, through the base show-changes
 * command. The command is disabled when there is no active document or when that document is
 * itself a diff window. Otherwise the base status applies. The internal diff is opened against the
 * text manager's active view.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core {
  public class ShowChangesActiveDocumentCommand : ShowChangesCommand {
    private readonly IInternalDiffController internalDiffController;

    public ShowChangesActiveDocumentCommand(CommandContext ctx, ICommandTargetProvider targetProvider, IInternalDiffCommandExecutor internalDiffCommandExecutor, IInternalDiffController internalDiffController)
      : base(ctx, targetProvider, internalDiffCommandExecutor) {
      this.internalDiffController = internalDiffController;
    }

    public override CommandStatus GetStatus() {
      IWindowFrame activeDocument = Context.VisualStudio.GetActiveDocumentFrame();
      if (activeDocument == null) {
        return CommandStatus.Disabled;
      }
      string targetPath;
      // Only whether the frame is a diff window matters here; the returned target path is not
      // consulted.
      if (internalDiffController.IsDiffWindow(activeDocument, out targetPath)) {
        return CommandStatus.Disabled;
      }
      return base.GetStatus();
    }

    protected override void ShowInternalDiffForTarget(string path) {
      ITextManager textManager = Context.VisualStudio.TextManager;
      InternalDiffCommandExecutor.ShowDiff(path, textManager.GetActiveView());
    }
  }
}
