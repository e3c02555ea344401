/*
 * Tracks conflicts a Subversion client reports and resolves tree conflicts automatically with each
 * conflict's recommended option. From construction until Dispose it listens to the client's
 * item-operation event and feeds a ConflictCollector: text, property and tree conflicts are added,
 * and resolve notifications remove them. RunAsync resolves the collected tree conflicts on a
 * background thread, streaming progress and notify messages to the operation site, then prints how
 * many conflicts remain. The owner must dispose it to detach the handler from the client.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PriveLix.Subversion;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using NotifyAction = ManagedSVN.NotifyAction;
using NotifyState = ManagedSVN.NotifyState;

namespace PriveLix.Core
{
    public sealed class AutomaticConflictResolver : IDisposable
    {
        [Assertable]
        private readonly WcRootSet wcRoots;
        private readonly SvnClient client;
        private readonly ConflictCollector conflictCollector;

        /// <summary>
        /// True only when a tree conflict is collected; text and property conflicts alone do not
        /// count, since RunAsync resolves only tree conflicts.
        /// </summary>
        public bool HasWork() => this.conflictCollector.GetTreeConflicts().Count > 0;

        public AutomaticConflictResolver(WcRootSet wcRoots, SvnClient client)
        {
            this.wcRoots = wcRoots;
            this.client = client;

            // Subscribing here means conflicts are gathered for every client operation run while
            // this object is alive, and resolve notifications raised during RunAsync update the
            // same collector.
            this.client.ItemOperation += CollectConflict;

            this.conflictCollector = new ConflictCollector();
        }

        public void Dispose()
        {
            // Without this the client keeps a reference to this resolver and keeps feeding its
            // collector.
            this.client.ItemOperation -= CollectConflict;
        }

        public void Reset()
        {
            this.conflictCollector.Reset();
        }

        public IReadOnlyCollection<string> GetConflictedPaths()
        {
            return this.conflictCollector.GetConflictedPaths();
        }

        /// <summary>
        /// The auth, item-operation and progress callbacks are scoped with using blocks, so they
        /// are disposed whether resolution completes or throws.
        /// </summary>
        public async Task RunAsync(IOperationExecutorSite site, CancellationToken cancellationToken)
        {
            site.SetProgress("Preparing...");
            NotifyMessageBuilder messageBuilder = new NotifyMessageBuilder();
            try
            {
                using (this.client.WithAuthCallbacks(site.SvnAuthCallbacks))
                using (this.client.WithItemOperationCallback((notify) =>
                {
                    // Notifications for paths outside every known working-copy root are ignored,
                    // both for progress and for output.
                    var wcRootPath = this.wcRoots.FindRootPath(notify.Path);
                    if (wcRootPath != null)
                    {
                        var itemRelativePath = NotifyMessageBuilder.GetRelativePath(wcRootPath, notify.Path);
                        switch (notify.Action)
                        {
                            case NotifyAction.BeginSearchTreeConflictDetails:
                                site.SetProgress($"Fetching tree conflict information for '{itemRelativePath}'...");
                                break;

                            // Detail-progress and end events keep the progress text set by the
                            // begin event; the output message below is still built for them.
                            case NotifyAction.TreeConflictDetailsProgress:
                                break;

                            case NotifyAction.EndSearchTreeConflictDetails:
                                break;

                            default:
                                site.SetProgress("Path: " + itemRelativePath);
                                break;
                        }

                        // A null message means the builder has nothing to print for this
                        // notification.
                        string message = messageBuilder.GetMessage(wcRootPath, notify);
                        if (message != null)
                            site.OutputWindow.WriteLine(message);
                    }
                }))
                using (this.client.WithProgressCallback((progressDelta) =>
                {
                    site.ReportProgress(progressDelta);
                }))
                {
                    var paths = this.conflictCollector.GetTreeConflicts();
                    if (paths.Count > 0)
                    {
                        site.OutputWindow.WriteLine("Resolving conflicts:");

                        // The client call is synchronous, so it runs off the calling thread; the
                        // collector is read afterwards because resolve notifications during the
                        // run have removed entries.
                        await Task.Run(() => this.ResolveTreeConflicts(paths, site, cancellationToken));
                        var conflictedPaths = this.conflictCollector.GetConflictedPaths();

                        site.OutputWindow.WriteLine(FormatConflictSummary(conflictedPaths.Count));
                    }
                }
            }
            catch (Exception exception)
            {
                // Cancellation is rethrown without output; other errors are printed and the output
                // window floated before rethrowing, so callers still see the failure.
                if (!exception.IsCanceledError())
                {
                    var formattedErrorMessage = ExceptionMessageRetriever.GetMessage(exception);
                    site.OutputWindow.Write("Resolve failed: {0}", formattedErrorMessage);
                    site.OutputWindow.Activate(true, ActivateWindow.Float);
                }

                throw;
            }
        }

        /// <summary>
        /// One failing path does not stop the loop: non-cancellation errors are written to the
        /// output when the path lies under a known root and the next path is tried, while
        /// cancellation propagates out.
        /// </summary>
        private void ResolveTreeConflicts(IEnumerable<string> paths, IOperationExecutorSite site, CancellationToken cancellationToken)
        {
            foreach (string path in paths)
            {
                // The case-corrected path is used both for the client call and for the root lookup
                // in the error message.
                string canonizedPath = FileNameCaseResolver.CorrectPath(path);
                try
                {
                    this.client.ResolveConflicts(canonizedPath, ResolveTreeConflictByRecommendedOption, cancellationToken);
                }
                catch (Exception exception) when (!exception.IsCanceledError())
                {
                    var wcRootPath = this.wcRoots.FindRootPath(canonizedPath);
                    if (wcRootPath != null)
                    {
                        var formattedErrorMessage = ExceptionMessageRetriever.GetMessage(exception);
                        var message = NotifyMessageBuilder.GetResolveConflictErrorMessage(wcRootPath, canonizedPath, formattedErrorMessage);
                        site.OutputWindow.WriteLine(message);
                    }
                }
            }
        }

        /// <summary>
        /// Always accepts the option the client recommends, with no prompt to the user.
        /// </summary>
        private static ConflictOption ResolveTreeConflictByRecommendedOption(ConflictOption recommendedOption) => recommendedOption;

        private void CollectConflict(WcNotify notify)
        {
            // Content and property states are checked independently, so one notification can
            // record both a text and a property conflict.
            if (notify.ContentState == NotifyState.Conflicted)
                this.conflictCollector.AddText(notify.Path);

            if (notify.PropState == NotifyState.Conflicted)
                this.conflictCollector.AddProperty(notify.Path);

            switch (notify.Action)
            {
                case NotifyAction.TreeConflict:
                    this.conflictCollector.AddTree(notify.Path);
                    break;

                case NotifyAction.Resolved:
                    // A plain Resolved notification calls ResolveAll, while ResolvedTree only
                    // calls ResolveTree for that path.
                    this.conflictCollector.ResolveAll(notify.Path);
                    break;

                case NotifyAction.ResolvedTree:
                    this.conflictCollector.ResolveTree(notify.Path);
                    break;
            }
        }

        private static string FormatConflictSummary(int remaining)
        {
            // Singular only for exactly one; zero gives "Summary: 0 conflicts remaining".
            return remaining == 1
                ? string.Format("Summary: {0} conflict remaining", remaining)
                : string.Format("Summary: {0} conflicts remaining", remaining);
        }
    }
}
