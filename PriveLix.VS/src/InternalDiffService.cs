/*
 * Opens the built-in comparison window and wraps its frame in the extension's own DiffWindow. Each
 * shell and composition service is held as a Lazy, so none is resolved when this service is
 * constructed; they are fetched on the first OpenDiffWindow call and reused afterwards. The short
 * overload forwards to the full one with no encoding hint.
 */
using System;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    public class InternalDiffService : IInternalDiffService, SInternalDiffService
    {
        private readonly Lazy<IVsDifferenceService> differenceService;
        private readonly Lazy<ITextDocumentFactoryService> documentFactoryService;
        private readonly Lazy<IVsInfoBarUIFactory> infoBarUIFactory;
        private readonly Lazy<IVsHierarchyItemManager> vsHierarchyItemManager;
        private readonly Lazy<IQuickDiffService> quickDiffService;

        public InternalDiffService(
            IServiceProvider serviceProvider)
        {
            this.differenceService = serviceProvider.GetServiceLazy<SVsDifferenceService, IVsDifferenceService>();
            this.documentFactoryService = serviceProvider.GetCompositionServiceLazy<ITextDocumentFactoryService>();
            this.infoBarUIFactory = serviceProvider.GetServiceLazy<SVsInfoBarUIFactory, IVsInfoBarUIFactory>();
            this.vsHierarchyItemManager = serviceProvider.GetCompositionServiceLazy<IVsHierarchyItemManager>();
            this.quickDiffService = serviceProvider.GetServiceLazy<SQuickDiffService, IQuickDiffService>();
        }

        public IDiffWindow OpenDiffWindow(string basePath, string filePath, string caption, string tooltip, bool isFileReadOnly)
        {
            return OpenDiffWindow(basePath, filePath, caption, tooltip, isFileReadOnly, DiffWindowEncodingHint.None);
        }

        public IDiffWindow OpenDiffWindow(
            string basePath, string filePath,
            string caption, string tooltip,
            bool isFileReadOnly, DiffWindowEncodingHint diffWindowEncodingHint)
        {
            // The base file is always flagged as temporary; a read-only working file adds the
            // right-hand flag too, so with isFileReadOnly true both sides are marked.
            uint diffOptions = (uint)(
                __VSDIFFSERVICEOPTIONS.VSDIFFOPT_LeftFileIsTemporary);
            if (isFileReadOnly)
            {
                diffOptions |= (uint)(__VSDIFFSERVICEOPTIONS.VSDIFFOPT_RightFileIsTemporary);
            }

            IVsWindowFrame windowFrame = this.differenceService.Value.OpenComparisonWindow2(
                basePath, filePath, caption, tooltip, null, null, null, null, diffOptions);
            // A null frame is turned into an exception rather than wrapped, so callers never get a
            // DiffWindow without a frame.
            if (windowFrame == null)
            {
                throw new Exception("Cannot open the Visual Studio built-in Diff window.");
            }

            // The frame wrapper receives the hierarchy manager, the info bar factory and the
            // quick-diff service's text manager, while the encoding hint and the document factory
            // go to DiffWindow itself.
            return new DiffWindow(new WindowFrame(windowFrame, this.vsHierarchyItemManager.Value, this.infoBarUIFactory.Value, this.quickDiffService.Value.GetTextManager()), diffWindowEncodingHint, this.documentFactoryService.Value);
        }
    }
}
