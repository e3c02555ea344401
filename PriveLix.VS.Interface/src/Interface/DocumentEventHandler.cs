/*
 * Callback that receives the ITextDocument an event concerns.
 */
namespace PriveLix.VS.Interface {
  public delegate void DocumentEventHandler(ITextDocument textDocument);
}
