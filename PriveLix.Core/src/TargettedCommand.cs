/*
 * Base for commands that act on selected targets. The constructor wraps the given target provider
 * in a filter built from IsApplicableForTarget. GetStatus decides from how many filtered targets
 * there are and whether multi-selection is supported.
 */
using PriveLix.Core;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	public abstract class TargettedCommand : VisualStudioCommand
	{
        private readonly ICommandTargetProvider targetProvider;

        protected abstract bool IsApplicableForTarget(Target target);
	    protected abstract bool IsMultiSelectionSupported();

        protected TargettedCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx) 
        {
            this.targetProvider =
                new FilteredCommandTargetProvider(targetProvider,
                            new IsApplicableForTargetPredicate(IsApplicableForTarget));
        }

        protected ICommandTargetProvider TargetProvider
        {
            get { return targetProvider; }
        }

	    
		public override CommandStatus GetStatus() 
        {
		    if (base.GetStatus() != CommandStatus.Enabled) return CommandStatus.UnSupported;
            Target[] targets = TargetProvider.GetTargets();
            if (targets.Length == 0) return CommandStatus.UnSupported;
            // Three targets without multi-selection support give Disabled, while one target gives
            // Enabled either way.
            if (targets.Length == 1 || IsMultiSelectionSupported()) return CommandStatus.Enabled;
            return CommandStatus.Disabled;
		}
	}
}
