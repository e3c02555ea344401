/*
 * MEF-exported provider that attaches the difference key processor to text views in the
 * dialog-hosted editor role, ordered after the standalone editor provider. For a view with the
 * DIFF role and a difference viewer the factory knows, it gets the shell's filter-keys service and
 * builds the processor. Otherwise it returns null and no processor is added.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text.Differencing;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using System;

namespace PriveLix.VS10
{
    [Export(typeof(IKeyProcessorProvider))]
    [ContentType("text")]
    [Name("StandaloneDifferenceViewerKeyProcessorProvider")]
    [Order(After = "StandaloneEditorKeyProcessorProvider")]
    [TextViewRole("DialogHostedTextEditor")]
    internal sealed class StandaloneDifferenceViewerKeyProcessorProvider : IKeyProcessorProvider
    {
        /// <summary>
        /// The null initializer is replaced when MEF composes the part.
        /// </summary>
        [Import]
        private IWpfDifferenceViewerFactoryService differenceViewerFactoryService = null;

        [Import(typeof(SVsServiceProvider))]
        System.IServiceProvider serviceProvider = null;

        #region IKeyProcessorProvider Members

        public KeyProcessor GetAssociatedProcessor(IWpfTextView wpfTextView)
        {
            if (wpfTextView.Roles.Contains("DIFF"))
            {
                // A DIFF-role view that the factory doesn't know as a difference viewer gets no
                // processor.
                var differenceViewer = this.differenceViewerFactoryService.TryGetViewerForTextView(wpfTextView);
                if (differenceViewer != null)
                {
                    // Looked up again for each view; the processor keeps the reference.
                    IVsFilterKeys2 filterKeys = (IVsFilterKeys2)this.serviceProvider.GetService(typeof(SVsFilterKeys));
                    return new StandaloneDifferenceViewerKeyProcessor(wpfTextView, differenceViewer, filterKeys);
                }
            }

            return null;
        }

        #endregion
    }
}
