/*
 * Forwards project-system notices about newly added files and folders to the extension's
 * track-changes service for CPS-based projects. MEF creates one receiver per project and registers
 * it for two hint kinds. HintingAsync ignores the notice before the change. HintedAsync switches
 * to the UI thread, resolves the service and the project's IVsProject, then reports every
 * added-file hint and, after them, every added-folder hint. Any failure along the way is logged
 * rather than rethrown, so the rest of that batch is dropped.
 */
using System;
using System.ComponentModel.Composition;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.VisualStudio.ProjectSystem;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.Utils;

namespace PriveLix.VS
{
    [Export(typeof(IProjectChangeHintReceiver))]
    [ProjectChangeHintKind("56398150-2B44-4C11-8313-2BDC53566FD2")]
    [ProjectChangeHintKind("773118B4-FE9C-4FF2-8677-AA0CE96003ED")]
    [AppliesTo("CPS")]
    internal sealed class CPSProjectChangeHintReceiver : IProjectChangeHintReceiver
    {
        #region Fields

        private readonly IServiceProvider serviceProvider;
        private readonly IProjectThreadingService threadingService;
        /// <summary>
        /// Resolved on first use, which only happens inside HintedAsync after the switch to the UI
        /// thread, so the service lookup always runs there.
        /// </summary>
        private readonly Lazy<ICPSProjectTrackChangesService> cpsProjectTrackChangesService;

        /// <summary>
        /// Holds the IVsProject exports for this project. Because the constructor binds it to the
        /// unconfigured project, First() in HintedAsync yields the highest-precedence one. If none
        /// is present, First() throws and the catch below logs it.
        /// </summary>
        [ImportMany("Microsoft.VisualStudio.ProjectSystem.Microsoft.VisualStudio.Shell.Interop.IVsProject")]
        private readonly OrderPrecedenceImportCollection<IVsProject> vsProjects;

        #endregion

        #region Implementation

        #region Imports

        private ICPSProjectTrackChangesService GetCPSProjectTrackChangesService()
        {
            return serviceProvider.GetService<SCPSProjectTrackChangesService, ICPSProjectTrackChangesService>();
        }
        #endregion

        #endregion

        [ImportingConstructor]
        public CPSProjectChangeHintReceiver(
            [Import] UnconfiguredProject unconfiguredProject,
            [Import(typeof(SVsServiceProvider))] IServiceProvider serviceProvider,
            [Import] IProjectThreadingService threadingService
            )
        {
            this.serviceProvider = serviceProvider;
            this.threadingService = threadingService;
            this.cpsProjectTrackChangesService =
                new Lazy<ICPSProjectTrackChangesService>(this.GetCPSProjectTrackChangesService);

            this.vsProjects =
                new OrderPrecedenceImportCollection<IVsProject>(unconfiguredProject: unconfiguredProject);
        }

        public async Task HintedAsync(IImmutableDictionary<Guid, IImmutableSet<IProjectChangeHint>> hints)
        {
            try
            {
                await this.threadingService.SwitchToUIThread();

                ICPSProjectTrackChangesService service = this.cpsProjectTrackChangesService.Value;

                // The same project object is passed with both file and folder notices of this
                // batch.
                var vsProject = this.vsProjects.First().Value;

                // A missing key means this batch carries no hints of that kind. The Count check
                // further down then skips it.
                if (!hints.TryGetValue(ProjectChangeFileSystemEntityHint.AddedFile, out IImmutableSet<IProjectChangeHint> fileHints))
                {
                    fileHints = null;
                }

                if (!hints.TryGetValue(ProjectChangeFileSystemEntityHint.AddedFolder, out IImmutableSet<IProjectChangeHint> folderHints))
                {
                    folderHints = null;
                }

                if (fileHints is { Count: > 0 })
                {
                    foreach (var hint in fileHints)
                    {
                        // Hints under either key are read as file hints. A hint of any other type
                        // throws InvalidCastException, which the catch logs, skipping every hint
                        // after it.
                        IProjectChangeFileHint fileHint = (IProjectChangeFileHint)hint;
                        // Files is copied into an array per hint. ChangeAlreadyOccurred is passed
                        // through unchanged, so the service learns whether the paths already exist
                        // on disk.
                        service.OnFilesAdded(vsProject, fileHint.Files.ToArray(), fileHint.ChangeAlreadyOccurred);
                    }
                }

                if (folderHints is { Count: > 0 })
                {
                    foreach (var hint in folderHints)
                    {
                        IProjectChangeFileHint folderHint = (IProjectChangeFileHint)hint;
                        service.OnFoldersAdded(vsProject, folderHint.Files.ToArray(), folderHint.ChangeAlreadyOccurred);
                    }
                }
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        public Task HintingAsync(IProjectChangeHint hint)
        {
            return Task.CompletedTask;
        }
    }
}
