/*
 * Walks the documents in Visual Studio's running document table. The constructor opens the table's
 * document enumerator, MoveNext fetches one cookie at a time into a one-slot buffer, and Current
 * turns that cookie into a DocumentInfo. GetEnumerator returns this same object, so every loop
 * over it shares one position.
 */
using System;
using System.Collections;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.VSIP;

namespace PriveLix.VS {
    public class DocumentsEnumerator : IEnumerable, IEnumerator {
        private readonly IVsRunningDocumentTable rdt;
        private readonly IEnumRunningDocuments docs;
        private readonly uint[] docCookie;

		public DocumentsEnumerator(IVsRunningDocumentTable rdt) {
			this.rdt = rdt;
            // Next writes cookies into an array, so a single slot holds the latest cookie.
            this.docCookie = new uint[1];
            int hr = rdt.GetRunningDocumentsEnum(out this.docs);
            NativeMethods.ThrowOnFailure(hr);
        }

		public IEnumerator GetEnumerator() {
			return this;
		}

        public void Reset() {
            this.docs.Reset();
        }

        public Object Current {
			get {
                return DocumentInfo.FromCookie(this.rdt, this.docCookie[0]);
            }
        }

        public bool MoveNext() {
            uint numFetched;
            int hr = this.docs.Next(1, this.docCookie, out numFetched);
            // Any result other than S_OK with exactly one cookie ends the enumeration.
            return hr == NativeMethods.S_OK && numFetched == 1;
        }
    }
}
