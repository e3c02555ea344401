/*
 * Opens and registers the built-in three-way merge window and wraps its frame in the extension's
 * MergeWindow. The services are held as Lazy values and resolved on the first OpenMergeWindow
 * call, then reused.
 */
using System;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    public class InternalMergeService : IInternalMergeService, SInternalMergeService
    {
        private readonly Lazy<IVsFileMergeService> mergeService;
        private readonly Lazy<IVsInfoBarUIFactory> infoBarUIFactory;
        private readonly Lazy<IVsHierarchyItemManager> vsHierarchyItemManager;
        private readonly Lazy<IQuickDiffService> quickDiffService;

        public InternalMergeService(
            IServiceProvider serviceProvider)
        {
            this.mergeService = serviceProvider.GetServiceLazy<SVsFileMergeService, IVsFileMergeService>();
            this.infoBarUIFactory = serviceProvider.GetServiceLazy<SVsInfoBarUIFactory, IVsInfoBarUIFactory>();
            this.vsHierarchyItemManager = serviceProvider.GetCompositionServiceLazy<IVsHierarchyItemManager>();
            this.quickDiffService = serviceProvider.GetServiceLazy<SQuickDiffService, IQuickDiffService>();
        }

        public IMergeWindow OpenMergeWindow(MergeWindowParams windowParams)
        {
            // Paths and labels go in theirs, mine, base, merged order, and each pane gets a fixed
            // role name in that same order.
            IVsWindowFrame windowFrame = this.mergeService.Value.OpenAndRegisterMergeWindow(
                windowParams.TheirsPath, windowParams.MinePath, windowParams.BasePath, windowParams.MergedPath,
                "Theirs", "Mine", "Base", "Merged",
                windowParams.TheirsLabel, windowParams.MineLabel, windowParams.BaseLabel, windowParams.MergedLabel,
                "{00000000-0000-0000-0000-000000000000}", null, null,
                out int mergeCookie);

            // The cookie returned by the registration is handed to MergeWindow together with the
            // same merge service instance that issued it.
            return new MergeWindow(new WindowFrame(windowFrame, this.vsHierarchyItemManager.Value, this.infoBarUIFactory.Value, this.quickDiffService.Value.GetTextManager()), this.mergeService.Value, mergeCookie);
        }
    }
}
