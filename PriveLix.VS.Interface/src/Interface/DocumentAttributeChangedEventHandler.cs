/*
 * Callback for a changed document attribute, which identifies the document by docCookie.
 */
namespace PriveLix.VS.Interface {
  public delegate void DocumentAttributeChangedEventHandler(uint docCookie);
}
