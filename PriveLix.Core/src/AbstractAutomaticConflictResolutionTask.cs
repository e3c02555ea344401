/*
 * Base for an operation that runs some Subversion work and then automatically resolves the tree
 * conflicts that work produced. ExecuteAsync creates an AutomaticConflictResolver before calling
 * the subclass's DoExecute, so the resolver's subscription to client notifications sees every
 * conflict the work reports. Resolution runs only if DoExecute returns true and tree conflicts
 * were collected. Conflicts receives the still-conflicted paths even when the work throws or is
 * cancelled.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PriveLix.Subversion;
using PriveLix.Utils;

namespace PriveLix.Core
{
    public abstract class AbstractAutomaticConflictResolutionTask
    {
        [Assertable]
        protected readonly WcRootSet wcRoots;

        protected readonly SvnClient client;

        protected AbstractAutomaticConflictResolutionTask(WcRootSet wcRoots, SvnClient client)
        {
            this.wcRoots = wcRoots;
            this.client = client;
            this.Conflicts = new List<string>();
        }

        /// <summary>
        /// Return false to skip automatic resolution; Conflicts is still refreshed from whatever
        /// the resolver collected.
        /// </summary>
        protected abstract Task<bool> DoExecute(IOperationExecutorSite site, CancellationToken cancellationToken);

        public async Task ExecuteAsync(IOperationExecutorSite site, CancellationToken cancellationToken)
        {
            using (AutomaticConflictResolver autoConflictResolver = new AutomaticConflictResolver(this.wcRoots, this.client))
                try
                {
                    bool proceed = await DoExecute(site, cancellationToken);
                    if (!proceed)
                        return;

                    if (autoConflictResolver.HasWork())
                    {
                        site.OutputWindow.WriteLine();
                        await autoConflictResolver.RunAsync(site, cancellationToken);
                    }
                }
                finally
                {
                    // Kept in finally so callers can read remaining conflicts after a failure or
                    // cancellation; until the first run finishes, Conflicts is the empty list set
                    // in the constructor.
                    this.Conflicts = autoConflictResolver.GetConflictedPaths();
                }
        }

        public IReadOnlyCollection<string> Conflicts { get; private set; }
    }
}
