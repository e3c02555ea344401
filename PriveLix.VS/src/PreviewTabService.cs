/*
 * Marks documents opened during a navigation scope as provisional, so the IDE shows them in its
 * preview tab.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio;
using PriveLix.VS.Interface;
using Microsoft.VisualStudio.Shell;

namespace PriveLix.VS { 
    public class PreviewTabService : IPreviewTabService, SPreviewTabService {
        public IDisposable SetPreviewingContext() {
            // Disposing the returned scope ends provisional opening.
            return new NewDocumentStateScope(__VSNEWDOCUMENTSTATE.NDS_Provisional, VSConstants.NewDocumentStateReason.Navigation);
        }
    }
}
