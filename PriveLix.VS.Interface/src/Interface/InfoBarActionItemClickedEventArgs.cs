/*
 * Event data for an info bar action click; ActionContext is null when the caller passes no
 * context.
 */
namespace PriveLix.VS.Interface {
  using System;

  public class InfoBarActionItemClickedEventArgs : EventArgs {
    public InfoBarActionItemClickedEventArgs(object actionContext = null) {
      ActionContext = actionContext;
    }

    public object ActionContext { get; }
  }
}
