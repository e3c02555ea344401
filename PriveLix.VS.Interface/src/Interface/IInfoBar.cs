/*
 * An info bar the host shows. ActionItemClicked reports a click on one of its action items,
 * Closed reports that the user closed it; Dispose removes it.
 */
namespace PriveLix.VS.Interface {
  using System;

  public interface IInfoBar : IDisposable {
    event EventHandler<InfoBarActionItemClickedEventArgs> ActionItemClicked;
    event EventHandler Closed;
  }
}
