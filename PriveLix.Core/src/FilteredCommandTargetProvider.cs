using System.Collections.Generic;

namespace PriveLix.Core
{
    /// <summary>
    /// Gives the targets of another provider that a command can act on: those the predicate
    /// accepts, in their order.
    /// </summary>
    public class FilteredCommandTargetProvider : ICommandTargetProvider
    {
        private readonly ICommandTargetProvider targetProvider;
        private readonly IsApplicableForTargetPredicate isApplicable;

        public FilteredCommandTargetProvider(ICommandTargetProvider targetProvider, IsApplicableForTargetPredicate isApplicable)
        {
            this.targetProvider = targetProvider;
            this.isApplicable = isApplicable;
        }

        public Target[] GetTargets()
        {
            List<Target> targets = new List<Target>();
            foreach (Target target in this.targetProvider.GetTargets())
            {
                if (this.isApplicable(target))
                {
                    targets.Add(target);
                }
            }
            return targets.ToArray();
        }
    }
}
