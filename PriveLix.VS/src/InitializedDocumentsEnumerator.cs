/*
 * Lists running documents, skipping those for which RunningDocumentTable.IsPendingInitialization
 * returns true.
 */
using Microsoft.VisualStudio.Shell.Interop;

namespace PriveLix.VS
{
    public class InitializedDocumentsEnumerator : AbstractDocumentsEnumerator
    {
        private readonly IVsRunningDocumentTable4 rdt4;
        
        public InitializedDocumentsEnumerator(IVsRunningDocumentTable rdt)
            : base(rdt)
        {
            this.rdt4 = rdt as IVsRunningDocumentTable4;
        }

        protected override bool Filter(uint docCookie)
        {
            // When the table does not implement IVsRunningDocumentTable4, the cast yields null and
            // every document passes.
            if (this.rdt4 == null)
                return true;
            if (RunningDocumentTable.IsPendingInitialization(rdt4, docCookie))
                return false;
            return true;
        }
    }
}
