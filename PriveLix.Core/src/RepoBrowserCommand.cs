/*
 * Defines the menu command that opens TortoiseSVN's repository browser through the single-command
 * base.
 */
namespace PriveLix.Core
{
    public class RepoBrowserCommand : TortoiseVirtualSingleCommand
    {
        public RepoBrowserCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx.TortoiseSvn.RepoBrowserPath, ctx, targetProvider, false)
        {
        }

        protected override string CommandNamePattern
        {
            // The & makes e the menu access key.
            get { return "R&epo-Browser{0}"; }
        }
    }
}
