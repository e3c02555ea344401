/*
 * Main-menu variant of the repository browser command. It is enabled for every target. When no
 * solution is open, it starts the TortoiseSVN repository browser with no target instead of taking
 * the base behaviour.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class RepoBrowserMainMenuCommand : RepoBrowserCommand
    {
        public RepoBrowserMainMenuCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : 
            base(ctx, targetProvider)
        {
        }

        protected override void ExecTortoise()
        {
            if (this.Context.VisualStudio.IsSolutionOpen())
                base.ExecTortoise();
            else
                this.Exec(this.Context.TortoiseSvn.RepoBrowser(), false);
        }

        public override CommandStatus GetStatus()
        {
            return CommandStatus.Enabled;
        }

        protected override bool IsApplicableForTarget(Target target)
        {
            return true;
        }
    }
}
