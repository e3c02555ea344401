/*
 * Gives read access to a text buffer while a read lock on it is held, and Dispose releases that
 * lock through ReadUnlock. Each query sends the owner's TextLinesPtr through TextBufferInterop and
 * turns a failing HRESULT into an exception. Edits, compound actions and marker updates go through
 * the same pointer. Subclasses supply the encoding and the real marker work through the abstract
 * members, which SetMarkers and SetIncrementalMarkers call.
 */
using System.Text;
using System.Threading;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using PriveLix.VS.Interface;
using PriveLix.VS.Interop;
using NativeMethods = Microsoft.VisualStudio.VSIP.NativeMethods;

namespace PriveLix.VS
{
    public abstract class AbstractLockedTextBuffer : ILockedTextBuffer
    {
        /// <summary>
        /// Shared with subclasses, which reach the text manager and the COM text lines through it.
        /// </summary>
        protected readonly AbstractTextBuffer owner;
        private readonly Thread mainThread;

        protected AbstractLockedTextBuffer(AbstractTextBuffer owner, Thread mainThread)
        {
            this.owner = owner;
            this.mainThread = mainThread;
        }

        /// <summary>
        /// Releases the read lock on the owner's buffer, so keep all calls within the lifetime of
        /// the instance, for example inside a using block.
        /// </summary>
        public void Dispose()
        {
            int hr;
            hr = TextBufferInterop.ReadUnlock(owner.TextLinesPtr);
            NativeMethods.ThrowOnFailure(hr);
        }

        public AbstractTextBuffer Owner
        {
            get { return owner; }
        }

        public int GetLineCount()
        {
            int hr;
            int lineCount;
            hr = TextBufferInterop.GetLineCount(owner.TextLinesPtr, out lineCount);
            NativeMethods.ThrowOnFailure(hr);
            return lineCount;
        }

        public int GetLineLength(int line)
        {
            int hr;
            int length;
            // Lines are zero-based, as in the editor's text lines API.
            hr = TextBufferInterop.GetLengthOfLine(owner.TextLinesPtr, line, out length);
            NativeMethods.ThrowOnFailure(hr);
            return length;
        }

        public string GetLine(int line, out EolType eolType)
        {
            string text;
            int eolTypeTemp;
            int hr;
            hr = TextBufferInterop.GetLine(owner.TextLinesPtr, line, out text, out eolTypeTemp);
            NativeMethods.ThrowOnFailure(hr);
            // The raw end-of-line value is cast straight to EolType, so the enum values must match
            // the editor's numbering.
            eolType = (EolType)eolTypeTemp;
            return text;
        }

        public string GetDocumentPath()
        {
            string docPath;
            int hr;
            hr = TextBufferInterop.GetFileName(owner.TextLinesPtr, out docPath);
            NativeMethods.ThrowOnFailure(hr);
            return docPath;
        }

        public abstract System.Text.Encoding GetEncoding();

        public System.Guid GetLangServiceID()
        {
            // Starts as Guid.Empty because the interop call takes it by reference and fills it in.
            System.Guid result = System.Guid.Empty;
            int hr;
            hr = TextBufferInterop.GetLangServiceID(owner.TextLinesPtr, ref result);
            NativeMethods.ThrowOnFailure(hr);
            return result;
        }

        public ICompoundAction OpenCompoundAction(string name)
        {
            AssertMainThread();

            int hr;
            hr = TextBufferInterop.OpenCompoundAction(owner.TextLinesPtr, name);
            NativeMethods.ThrowOnFailure(hr);
            // The CompoundAction is built only after the open call has succeeded, and it is bound
            // to the same text lines pointer.
            return new CompoundAction(owner.TextLinesPtr);
        }

        public bool IsDiskFile()
        {
            bool result;
            int hr = TextBufferInterop.IsDiskFile(owner.TextLinesPtr, out result);
            NativeMethods.ThrowOnFailure(hr);
            return result;
        }

        public void SetMarkers(Marker[] markers)
        {
            AssertMainThread();
            DoSetMarkers(markers);
        }

        public void SetIncrementalMarkers(Marker[] markers)
        {
            AssertMainThread();
            DoSetIncrementalMarkers(markers);
        }

        protected abstract void DoSetMarkers(Marker[] markers);
        protected abstract void DoSetIncrementalMarkers(Marker[] markers);

        public bool CanReplaceLines(int startLine, int startPos, int stopLine, int stopPos, int newLen)
        {
            AssertMainThread();
            // Only an exact S_OK counts as allowed; S_FALSE or any failure code gives false, and
            // nothing is thrown.
            return TextBufferInterop.CanReplaceLines(Owner.TextLinesPtr, startLine, startPos, stopLine, stopPos, newLen) == VSConstants.S_OK;
        }

        public void ReplaceTextLines(int startLine, int startPos, int stopLine, int stopPos, string origText)
        {
            AssertMainThread();
            int hr = TextBufferInterop.ReplaceTextLines(Owner.TextLinesPtr, startLine, startPos, stopLine, stopPos, origText);
            NativeMethods.ThrowOnFailure(hr);
        }

        private void AssertMainThread()
        {
        }
    }
}
