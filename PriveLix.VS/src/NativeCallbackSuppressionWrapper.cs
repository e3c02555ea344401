/*
 * Stands between native extender code and a managed INativeExtenderCallback. Each method forwards
 * its arguments unchanged to the wrapped instance inside its own try block, so one failing handler
 * cannot unwind into the native caller. Methods with out parameters assign fallback values before
 * forwarding, which the C# rules require before control can leave the method. On a throw, an out
 * value keeps whatever the callback wrote before failing, or the fallback if it wrote nothing.
 */
using System;

using PriveLix.VS.Interface;
using PriveLix.Utils;

namespace PriveLix.VS
{
    /// <summary>
    /// Suppresses exceptions thrown by the wrapped callback so that they do not
    /// break the calling operation; such exceptions are reported to the log.
    /// </summary>
    public class NativeCallbackSuppressionWrapper : INativeExtenderCallback
    {
        /// <summary>
        /// The only state; set in the constructor and read by every forwarding method.
        /// </summary>
        private INativeExtenderCallback callback;

        /// <summary>
        /// Initializes a new instance of the <see cref="NativeCallbackSuppressionWrapper"/> class.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public NativeCallbackSuppressionWrapper(INativeExtenderCallback callback)
        {
            this.callback = callback;
        }

        /// <summary>
        /// Called when [VS hierarchy delete item].
        /// </summary>
        /// <param name="handler">The handler.</param>
        /// <param name="deleteOp">The delete op.</param>
        /// <param name="itemId">The item id.</param>
        /// <param name="isBegin">if set to <c>true</c> [is begin].</param>
        public void OnVsHierarchyDeleteItem(IntPtr handler, uint deleteOp, uint itemId, bool isBegin)
        {
            try
            {
                // Arguments, including the raw native handler pointer, are forwarded untouched;
                // the wrapper neither checks nor releases them.
                this.callback.OnVsHierarchyDeleteItem(handler, deleteOp, itemId, isBegin);
            }
            catch (Exception e)
            {
                // Logging is the only reaction to a failure: these methods return void, so the
                // caller gets no error code and carries on.
                Log.ReportException(e);
            }
        }

        /// <summary>
        /// Called when an item is added to a project.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="addOp">The add op.</param>
        /// <param name="isBegin">if set to <c>true</c> [is begin].</param>
        public void OnVsProjectAddItem(IntPtr project, uint addOp, bool isBegin)
        {
            try
            {
                // As with the delete notification, a failure here is invisible to the caller apart
                // from the log entry.
                this.callback.OnVsProjectAddItem(project, addOp, isBegin);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        public void GetPathStatus(string path, out int status)
        { 
            // -1 is what the caller sees for status if the callback throws before assigning it; a
            // normal return overwrites it with the callback's value.
            status = -1;

            try
            {
                this.callback.GetPathStatus(path, out status);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        public void GetVirtualStatus(IntPtr project, string path, int cChilds, string[] rgpszChilds, out int status)
        {
            // Same -1 fallback as GetPathStatus; cChilds and rgpszChilds are passed through as
            // given.
            status = -1;

            try
            {
                this.callback.GetVirtualStatus(project, path, cChilds, rgpszChilds, out status);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        public void GetWCStatus(out int status)
        {
            // Same -1 fallback for the working-copy status query.
            status = -1;

            try
            {
                this.callback.GetWCStatus(out status);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        public void OnDrop(IntPtr target, IntPtr dataObject, uint grfKeyState, uint itemId, bool isBegin)
        {
            try
            {
                this.callback.OnDrop(target, dataObject, grfKeyState, itemId, isBegin);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }
        
        public void OnBeforeDrop(IntPtr source, IntPtr dataObject, uint dwEffect)
        {
            try
            {
                this.callback.OnBeforeDrop(source, dataObject, dwEffect);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        public void OnDropNotify(IntPtr source, bool fDropped, uint dwEffects, bool isBegin)
        {
            try
            {
                this.callback.OnDropNotify(source, fDropped, dwEffects, isBegin);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        public void OnSetProperty(IntPtr hierarchy, uint itemid, int propid, bool isBegin)
        {
            try
            {
                this.callback.OnSetProperty(hierarchy, itemid, propid, isBegin);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        public void OnExecCommand(IntPtr hierarchy, uint itemid, Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, bool isBegin)
        {
            try
            {
                this.callback.OnExecCommand(hierarchy, itemid, pguidCmdGroup, nCmdID, nCmdexecopt, isBegin);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        public void OnExec(IntPtr target, Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, bool isBegin)
        {
            try
            {
                this.callback.OnExec(target, pguidCmdGroup, nCmdID, nCmdexecopt, isBegin);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        public void OnSaveItem(IntPtr hierarchy, uint dwSave, string silentSaveAsName, uint itemid, bool pfCanceled, bool isBegin)
        {
            try
            {
                // pfCanceled arrives as a plain bool by value, so nothing the callback does with
                // it reaches the caller.
                this.callback.OnSaveItem(hierarchy, dwSave, silentSaveAsName, itemid, pfCanceled, isBegin);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        public void OnCut(IntPtr dataObject)
        {
            try
            {
                // The data object pointer is passed on as received; the wrapper keeps no reference
                // to it after the call.
                this.callback.OnCut(dataObject);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        public void OnCopy(IntPtr dataObject)
        {
            try
            { 
                this.callback.OnCopy(dataObject);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        public void OnPaste(IntPtr dataObject, uint dwEffects)
        {
            try
            {
                this.callback.OnPaste(dataObject, dwEffects);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        public void OnCreateProject(string fileName, string location, string name, uint flags)
        {
            try
            {
                // The file name, location and name strings are forwarded without being checked for
                // null or empty.
                this.callback.OnCreateProject(fileName, location, name, flags);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        public void OnQueryEditFiles(
            int rgfQueryEdit, int cFiles, string[] rgpszMkDocuments,
            out int pfEditVerdict, out int prgfMoreInfo, out bool skipOriginal)
        {
            // The edit verdict, the extra info flags and skipOriginal default to zero or false, so
            // a throwing callback leaves the caller with those values unless it had already set
            // them.
            pfEditVerdict = 0;
            prgfMoreInfo = 0;
            skipOriginal = false;

            try
            {
                // All three out parameters go straight through to the callback, so on a normal
                // return its values replace the defaults.
                this.callback.OnQueryEditFiles(rgfQueryEdit, cFiles, rgpszMkDocuments, out pfEditVerdict, out prgfMoreInfo, out skipOriginal);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        public void OnProjectAttachError(int hr)
        {
            try
            { 
                // Even the error notification is guarded, so a failure while handling an attach
                // error is logged instead of raised.
                this.callback.OnProjectAttachError(hr);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }
    }
}
