/*
 * Wraps one Visual Studio info bar element and relays its click and close callbacks as .NET
 * events. Show subscribes to the element and adds it to a host, remembering the host only once the
 * add has succeeded. Dispose unsubscribes and removes the bar from the host if it is still shown.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.Utils;
using PriveLix.VS.Interface;


namespace PriveLix.VS
{
    internal class InfoBar : IInfoBar, IVsInfoBarUIEvents
    {
        public event EventHandler<InfoBarActionItemClickedEventArgs> ActionItemClicked;
        public event EventHandler Closed;

        private readonly IVsInfoBarUIElement infoBarUIElement;
        private IDisposable eventSubscription;
        private IVsInfoBarHost infoBarHost = null;

        private InfoBar(IVsInfoBarUIElement infoBarUIElement)
        {
            this.infoBarUIElement = infoBarUIElement;
            this.eventSubscription = this.infoBarUIElement.Subscribe(this);
        }

        public static InfoBar Show(IVsInfoBarUIElement infoBarUIElement, IVsInfoBarHost infoBarHost)
        {
            var result = new InfoBar(infoBarUIElement);
            try
            {
                infoBarHost.AddInfoBar(infoBarUIElement);
                // Assigned only after AddInfoBar returns, so Dispose never tries to remove a bar
                // that was never added.
                result.infoBarHost = infoBarHost;
            }
            catch
            {
                // On failure the element subscription is released before the exception is rethrown
                // to the caller.
                result.Dispose();
                throw;
            }

            return result;
        }

        void IVsInfoBarUIEvents.OnActionItemClicked(IVsInfoBarUIElement infoBarUIElement, IVsInfoBarActionItem actionItem)
        {
            try
            {
                // The action item's ActionContext, such as the rating prompt values set in
                // InfoBarHost, is passed on unchanged.
                if (this.ActionItemClicked is not null)
                    this.ActionItemClicked(this, new InfoBarActionItemClickedEventArgs(actionItem.ActionContext));
            }
            catch (Exception ex)
            {
                Log.ReportException(ex);
            }
        }

        void IVsInfoBarUIEvents.OnClosed(IVsInfoBarUIElement infoBarUIElement)
        {
            try
            {
                // The host is cleared first, so a later Dispose does not try to remove a bar that
                // is already closed.
                this.infoBarHost = null;
                if (this.Closed is not null)
                    this.Closed(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Log.ReportException(ex);
            }
        }

        public void Dispose()
        {
            if (this.eventSubscription is not null)
            {
                this.eventSubscription.Dispose();
                this.eventSubscription = null;
            }

            if (this.infoBarHost is not null)
            {
                try
                {
                    // A failed removal is logged rather than thrown. infoBarHost is still cleared,
                    // so a repeated Dispose does nothing.
                    this.infoBarHost.RemoveInfoBar(this.infoBarUIElement);
                }
                catch (Exception ex)
                {
                    Log.ReportException(ex);
                }
                this.infoBarHost = null;
            }
        }
    }
}
