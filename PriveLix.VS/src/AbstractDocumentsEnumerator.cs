/*
 * Enumerates running document table cookies one at a time and lets subclasses filter them; the
 * instance is its own enumerable. Current builds a new DocumentInfo from the current cookie on
 * every read.
 */
using System.Collections;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.VSIP;

namespace PriveLix.VS
{
    public abstract class AbstractDocumentsEnumerator : IEnumerable, IEnumerator
    {
        private readonly IVsRunningDocumentTable rdt;
        private readonly IEnumRunningDocuments docs;
        private readonly uint[] docCookie;

        protected AbstractDocumentsEnumerator(IVsRunningDocumentTable rdt)
        {
            this.rdt = rdt;
            this.docCookie = new uint[1];
            int hr = rdt.GetRunningDocumentsEnum(out docs);
            NativeMethods.ThrowOnFailure(hr);
        }

        public IEnumerator GetEnumerator()
        {
            return this;
        }

        public void Reset()
        {
            docs.Reset();
        }

        public object Current
        {
            get { return DocumentInfo.FromCookie(this.rdt, docCookie[0]); }
        }

        public bool MoveNext()
        {
            while (true) {
                uint celtFetched;
                int hr = docs.Next(1, docCookie, out celtFetched);
                if (hr != NativeMethods.S_OK)
                    break;
                if (celtFetched != 1)
                    break;
                // Rejected cookies are skipped within the same call: for cookies 5, 7 and 9 with 7
                // rejected, MoveNext yields 5 and then 9.
                if (!Filter(docCookie[0]))
                    continue;
				return true;
			}
			return false;
        }

        protected abstract bool Filter(uint docCookie);
    }
}
