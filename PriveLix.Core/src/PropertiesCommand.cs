/*
 * Binds TortoiseMultiCommand to the TortoiseSvn client's Properties, with targets from the given
 * provider.
 */
namespace PriveLix.Core
{
    public class PropertiesCommand : TortoiseMultiCommand
    {
        public PropertiesCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx.TortoiseSvn.Properties, ctx, targetProvider)
        {
        }
    }
}
