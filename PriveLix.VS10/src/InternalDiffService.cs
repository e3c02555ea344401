/*
 * Opens comparison windows through the shell's difference service and wraps each returned frame in
 * a DiffWindow. The service is resolved on first use through a thread-safe Lazy, so the
 * constructor does not touch the service provider.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.VS;
using PriveLix.VS.Interface;

namespace PriveLix.VS10
{
    public class InternalDiffService : IInternalDiffService, SInternalDiffService
    {
        private readonly IServiceProvider serviceProvider;
        private readonly Lazy<IVsDifferenceService> differenceService;

        private IVsDifferenceService GetDifferenceService()
        {
            return (IVsDifferenceService)this.serviceProvider.GetService(typeof(SVsDifferenceService));
        }

        public InternalDiffService(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
            this.differenceService = new Lazy<IVsDifferenceService>(GetDifferenceService, true);
        }

        // IInternalDiffService member.
        public IDiffWindow OpenDiffWindow(string basePath, string filePath, string caption, string tooltip, bool isFileReadOnly)
        {
            // The base file is always opened as temporary. The compared file gets the temporary
            // flag only when it is read-only, and the two flags are combined with OR.
            const uint options = (uint)__VSDIFFSERVICEOPTIONS.VSDIFFOPT_LeftFileIsTemporary;
            uint fileReadOnlyOption = isFileReadOnly ? (uint)__VSDIFFSERVICEOPTIONS.VSDIFFOPT_RightFileIsTemporary : 0;

            // No side labels, inline label or roles are passed.
            var frame = this.differenceService.Value.OpenComparisonWindow2(basePath, filePath, caption, tooltip, null, null, null, null, options | fileReadOnlyOption);
            // Uses the one-argument constructor, so no encoding hint is applied.
            return new DiffWindow(frame);
        }
    }
}
