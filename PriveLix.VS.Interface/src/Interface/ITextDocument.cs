/*
 * The document behind a text buffer: its path and encoding.
 */
namespace PriveLix.VS.Interface {
  using System.Text;

  public interface ITextDocument {
    string GetDocumentPath();
    Encoding GetEncoding();
  }
}
