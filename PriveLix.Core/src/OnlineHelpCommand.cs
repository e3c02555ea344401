/*
 * A Visual Studio command that opens the online help page through Process.Start, which hands the
 * address to the system's default handler. It is always enabled, and IsLicensed answers false.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class OnlineHelpCommand : VisualStudioCommand
    {
        public OnlineHelpCommand(CommandContext ctx) : base(ctx)
        {
        }

        public override void Exec()
        {
            System.Diagnostics.Process.Start("https://help.example/go/1040");
        }

        public override PriveLix.VS.Interface.CommandStatus GetStatus()
        {
            return PriveLix.VS.Interface.CommandStatus.Enabled;
        }

        public override bool IsLicensed()
        {
            return false;
        }
    }
}
