/*
 * Enumerates running documents through the base class. Filter returns false only for a document
 * that is still pending initialization, whose data fetch throws, and whose cookie is no longer
 * valid.
 */
using Microsoft.VisualStudio.Shell.Interop;

namespace PriveLix.VS
{
    public class AllDocumentsEnumerator : AbstractDocumentsEnumerator
    {
        private readonly IVsRunningDocumentTable4 rdt4;

        public AllDocumentsEnumerator(IVsRunningDocumentTable rdt)
            : base(rdt)
        {
            rdt4 = rdt as IVsRunningDocumentTable4;
        }

        protected override bool Filter(uint docCookie)
        {
            // Without IVsRunningDocumentTable4 nothing can be checked, so every document passes.
            if (rdt4 == null)
                return true;

            if (!RunningDocumentTable.IsPendingInitialization(rdt4, docCookie))
                return true;

            try
            {
                rdt4.GetDocumentData(docCookie);
                return true;
            }
            catch
            {
                // A failure on a cookie that is still valid is rethrown rather than hidden.
                if (!rdt4.IsCookieValid(docCookie))
                    return false;
                else
                    throw;
            }
        }
    }
}
