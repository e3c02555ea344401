/*
 * Opens and registers a shell merge window for the theirs, mine, base and merged paths and labels,
 * and returns a MergeWindow that holds the registration cookie. The merge service is resolved
 * lazily and thread-safely on the first call.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.VS;
using PriveLix.VS.Interface;

namespace PriveLix.VS10
{
    public class InternalMergeService : IInternalMergeService, SInternalMergeService
    {
        private readonly IServiceProvider serviceProvider;
        private readonly Lazy<IVsFileMergeService> mergeService;

        private IVsFileMergeService GetFileMergeService()
        {
            return (IVsFileMergeService)this.serviceProvider.GetService(typeof (SVsFileMergeService));
        }

        public InternalMergeService(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
            this.mergeService = new Lazy<IVsFileMergeService>(GetFileMergeService, true);
        }

        public IMergeWindow OpenMergeWindow(MergeWindowParams windowParams)
        {
            int cookie;
            // The fixed role names match the four paths by position. The cookie identifies this
            // registration for the state queries and the unregistration that MergeWindow does
            // later.
            IVsWindowFrame mergeFrame = this.mergeService.Value.OpenAndRegisterMergeWindow(
                windowParams.TheirsPath, windowParams.MinePath, windowParams.BasePath, windowParams.MergedPath,
                "Theirs", "Mine", "Base", "Merged",
                windowParams.TheirsLabel, windowParams.MineLabel, windowParams.BaseLabel, windowParams.MergedLabel,
                "{00000000-0000-0000-0000-000000000000}",
                null, null,
                out cookie);

            // MergeWindow gets the same service instance, so the state query and unregistration go
            // to the service that registered the window.
            return new MergeWindow(mergeFrame, this.mergeService.Value, cookie);
        }
    }
}
