/*
 * Command that is always enabled and asks Visual Studio to open the extension's main menu. When
 * that fails, it shows a status-bar message. It reports itself as not licensed.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core {
  public class OpenMainMenuCommand : VisualStudioCommand {
    public OpenMainMenuCommand(CommandContext ctx) : base(ctx) {
    }

    public override void Exec() {
      if (!Context.VisualStudio.OpenMainMenu()) {
        Context.VisualStudio.SetStatusText("Cannot find PriveLix main menu.", false);
      }
    }

    public override CommandStatus GetStatus() {
      return CommandStatus.Enabled;
    }

    public override bool IsLicensed() {
      return false;
    }
  }
}
