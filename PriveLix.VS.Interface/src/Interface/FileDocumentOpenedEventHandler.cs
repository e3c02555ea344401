/*
 * Callback for an opened file document, which receives its mkDocument string.
 */
namespace PriveLix.VS.Interface {
  public delegate void FileDocumentOpenedEventHandler(string mkDocument);
}
