/*
 * Gives the path and the encoding of the editor document behind a text buffer, reading both from
 * the editor's own document on each call.
 */
using System.Text;

namespace PriveLix.VS
{
    /// <summary>
    /// The editor document behind a text buffer adapter: its path and encoding.
    /// </summary>
    internal class TextDocumentAdapter : PriveLix.VS.Interface.ITextDocument
    {
        private readonly TextBufferAdapter owner;
        private readonly Microsoft.VisualStudio.Text.ITextDocument textDocument;

        public TextDocumentAdapter(TextBufferAdapter owner, Microsoft.VisualStudio.Text.ITextDocument textDocument)
        {
            this.owner = owner;
            this.textDocument = textDocument;
        }

        /// <summary>
        /// This returns the path the editor reports at the moment of the call, so it follows a
        /// rename or a Save As.
        /// </summary>
        public string GetDocumentPath()
        {
            return this.textDocument.FilePath;
        }

        public Encoding GetEncoding()
        {
            return this.textDocument.Encoding;
        }
    }
}
