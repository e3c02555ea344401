/*
 * Opens each target in the Visual Studio editor. Only file targets qualify, and several may be
 * selected at once.
 */
namespace PriveLix.Core {
  public class OpenCommand : AllTargettedCommand {
    public OpenCommand(CommandContext ctx, ICommandTargetProvider targetProvider) : base(ctx, targetProvider) {
    }

    public override void Exec() {
      // Opens each target the provider returns, without rechecking its kind here.
      foreach (Target target in TargetProvider.GetTargets()) {
        Context.VisualStudio.OpenDocument(target.Path);
      }
    }

    protected override bool IsApplicableForTarget(Target target) {
      if (target.Kind != TargetKind.File) {
        return false;
      }
      return true;
    }

    protected override bool IsMultiSelectionSupported() {
      return true;
    }
  }
}
