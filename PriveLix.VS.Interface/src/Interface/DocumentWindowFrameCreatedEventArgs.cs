/*
 * Event data carrying the window frame of a newly created document window.
 */
namespace PriveLix.VS.Interface {
  using System;

  public class DocumentWindowFrameCreatedEventArgs : EventArgs {
    public IWindowFrame WindowFrame { get; }

    public DocumentWindowFrameCreatedEventArgs(IWindowFrame windowFrame) {
      WindowFrame = windowFrame;
    }
  }
}
