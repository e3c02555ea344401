/*
 * Turns Visual Studio running document table callbacks into events keyed by file name for the rest
 * of the extension. ConnectEvents registers this object as the table's event sink, and
 * DisconnectEvents ends that registration. In between, most handlers resolve the cookie through
 * DocumentInfo.FromCookie and raise their event only when LooksLikeFile is true. Exceptions from
 * the lookup or from subscribers are logged and not rethrown.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.Utils;
using PriveLix.VS.Interface;


namespace PriveLix.VS
{
    internal class DocumentTableAdapter : IVsRunningDocTableEvents, IDocumentTable
    {
        public event FileDocumentOpenedEventHandler FileDocumentOpened;
        public event DocumentAttributeChangedEventHandler MkDocumentChanged;
        public event DocumentAttributeChangedEventHandler DocumentHierarchyIdentityChanged;
        public event DocDirtyChangedEventHandler DocDirtyChanged;
        public event DocSavedEventHandler DocSaved;
        public event DocClosedEventHandler DocClosed;

        /// <summary>
        /// Bit tested against grfAttribs in OnAfterAttributeChange; when it is set,
        /// FileDocumentOpened is raised for that document.
        /// </summary>
        private const uint DocumentInitializedAttribute = 0x00100000;

        private readonly IVsRunningDocumentTable rdt;
        /// <summary>
        /// Set by ConnectEvents and null again after DisconnectEvents.
        /// </summary>
        private ISubscription rdtSubscription = null;

        public DocumentTableAdapter(IVsRunningDocumentTable rdt)
        {
            this.rdt = rdt;
        }

        public void ConnectEvents()
        {
            // The returned subscription is kept so that DisconnectEvents can dispose it.
            this.rdtSubscription = this.rdt.SubscribeRunningDocTableEvents(this);
        }

        public void DisconnectEvents()
        {
            // The null check means DisconnectEvents can be called more than once, or without a
            // prior ConnectEvents, and then does nothing.
            if (this.rdtSubscription != null)
            {
                this.rdtSubscription.Dispose();
                this.rdtSubscription = null;
            }
        }

        int IVsRunningDocTableEvents.OnAfterFirstDocumentLock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
        {
            return 0;
        }

        int IVsRunningDocTableEvents.OnBeforeLastDocumentUnlock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
        {
            try
            {
                // DocClosed fires only when both the read and edit lock counts reach zero. For
                // example, 0 read and 1 edit lock remaining raises nothing.
                if (dwReadLocksRemaining == 0 && dwEditLocksRemaining == 0)
                {
                    DocumentInfo docInfo = DocumentInfo.FromCookie(this.rdt, docCookie);
                    if (docInfo.LooksLikeFile)
                        FireDocClosed(docInfo.FileName);
                }
            }
            catch (Exception ex)
            {
                Log.ReportException(ex);
            }

            return 0;
        }

        int IVsRunningDocTableEvents.OnAfterSave(uint docCookie)
        {
            try
            {
                DocumentInfo docInfo = DocumentInfo.FromCookie(this.rdt, docCookie);
                if (docInfo.LooksLikeFile)
                {
                    // DocSaved is raised before DocDirtyChanged(false), so subscribers see the
                    // save first and then the document turning clean.
                    FireDocSaved(docInfo.FileName);
                    FireDocDirtyChanged(docInfo.FileName, false);
                }
            }
            catch (Exception ex)
            {
                Log.ReportException(ex);
            }

            return 0;
        }

        int IVsRunningDocTableEvents.OnAfterAttributeChange(uint docCookie, uint grfAttribs)
        {
            try
            {
                // The subscriber check comes first, so FromCookie is skipped when nobody listens.
                // Project and solution documents are filtered out only for this event.
                if ((grfAttribs & DocumentInitializedAttribute) != 0 && FileDocumentOpened is not null)
                {
                    DocumentInfo ddi = DocumentInfo.FromCookie(this.rdt, docCookie);
                    if (!ddi.IsProjectOrSolution && ddi.LooksLikeFile)
                        this.FileDocumentOpened(ddi.FileName);
                }

                // MkDocumentChanged and DocumentHierarchyIdentityChanged receive the raw cookie,
                // with no FromCookie lookup and no LooksLikeFile filter.
                if ((grfAttribs & ((uint)__VSRDTATTRIB.RDTA_MkDocument)) != 0 && MkDocumentChanged is not null)
                {
                    this.MkDocumentChanged(docCookie);
                }

                // A change to the hierarchy, the item ID or both raises a single
                // DocumentHierarchyIdentityChanged call.
                if (((grfAttribs & ((uint)__VSRDTATTRIB.RDTA_Hierarchy)) != 0)
                    || ((grfAttribs & ((uint)__VSRDTATTRIB.RDTA_ItemID)) != 0))
                {
                    if (DocumentHierarchyIdentityChanged is not null)
                        this.DocumentHierarchyIdentityChanged(docCookie);
                }

                // If both dirty bits arrive together, dirtyChanged decides and the event reports
                // true.
                bool dirtyChanged = (grfAttribs & ((uint)__VSRDTATTRIB.RDTA_DocDataIsDirty)) != 0;
                bool notDirtyChanged = (grfAttribs & ((uint)__VSRDTATTRIB.RDTA_DocDataIsNotDirty)) != 0;
                if (dirtyChanged || notDirtyChanged)
                {
                    DocumentInfo docInfo = DocumentInfo.FromCookie(this.rdt, docCookie);
                    if (docInfo.LooksLikeFile)
                        FireDocDirtyChanged(docInfo.FileName, dirtyChanged);
                }
            }
            catch (Exception ex)
            {
                Log.ReportException(ex);
                // Unlike the other handlers, this one logs the failure and also returns E_FAIL to
                // the caller.
                return VSConstants.E_FAIL;
            }

            return 0;
        }

        int IVsRunningDocTableEvents.OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, IVsWindowFrame pFrame)
        {
            return 0;
        }

        int IVsRunningDocTableEvents.OnAfterDocumentWindowHide(uint docCookie, IVsWindowFrame pFrame)
        {
            return 0;
        }

        private void FireDocDirtyChanged(string docFileName, bool dirty)
        {
            if (this.DocDirtyChanged is not null)
                this.DocDirtyChanged(docFileName, dirty);
        }

        private void FireDocSaved(string docFileName)
        {
            if (this.DocSaved is not null)
                this.DocSaved(docFileName);
        }

        private void FireDocClosed(string docFileName)
        {
            if (this.DocClosed is not null)
                this.DocClosed(docFileName);
        }
    }
}
