/*
 * Command base that reports Enabled only when the base status is Enabled and TargetProvider
 * returns exactly as many targets as the provider given to the constructor. The command is
 * therefore offered either for every selected target or for none.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public abstract class AllTargettedCommand : TargettedCommand
    {
        /// <summary>
        /// Kept apart from the base class's TargetProvider so that GetStatus can compare the two
        /// lists.
        /// </summary>
        private readonly ICommandTargetProvider originalTargetProvider;

        protected AllTargettedCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx, targetProvider)
        {
            originalTargetProvider = targetProvider;
        }

        public override CommandStatus GetStatus()
        {
            CommandStatus baseStatus = base.GetStatus();

            if (baseStatus != CommandStatus.Enabled)
                return baseStatus;

            Target[] targets = TargetProvider.GetTargets();
            Target[] originalTargets = originalTargetProvider.GetTargets();

            // Only the counts are compared, not the contents. For example, 3 and 3 gives Enabled,
            // while 2 and 3 gives Disabled.
            if (targets.Length == originalTargets.Length)
                return CommandStatus.Enabled;
            
            return CommandStatus.Disabled;
        }

    }
}
