/*
 * Command that is always enabled and shows the options page through the Visual Studio wrapper.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core {
  public class OptionsCommand : VisualStudioCommand {
    public OptionsCommand(CommandContext ctx) : base(ctx) {
    }

    public override void Exec() {
      Context.VisualStudio.ShowOptionsPage();
    }

    public override CommandStatus GetStatus() {
      return CommandStatus.Enabled;
    }
  }
}
