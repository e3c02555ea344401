/*
 * Shows or removes a single rating prompt info bar and forwards its Rate, Postpone and Decline
 * actions and its closing to the events object. At most one info bar is held at a time. Its
 * handlers are removed before each disposal, whether the bar is hidden through SetInfoBarVisible,
 * closed by the user, or dropped in Dispose.
 */
using System;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public sealed class RatingPromptInfoBarAdapter : IDisposable
    {
        private readonly IRatingPromptInfoBarAdapterEvents events;
        private IInfoBar infoBar;

        public RatingPromptInfoBarAdapter(IRatingPromptInfoBarAdapterEvents events)
        {
            this.events = events;
            this.infoBar = null;
        }

        /// <summary>
        /// A request matching the current state does nothing, and infoBarHost is used only when a
        /// bar is created.
        /// </summary>
        public void SetInfoBarVisible(bool isVisible, IInfoBarHost infoBarHost)
        {
            if (isVisible && this.infoBar == null)
            {
                this.infoBar = infoBarHost.AddRatingPromptInfoBar();
                this.infoBar.ActionItemClicked += OnActionItemClicked;
                this.infoBar.Closed += OnInfoBarClosed;
            }
            else if (!isVisible && this.infoBar != null)
            {
                this.infoBar.ActionItemClicked -= OnActionItemClicked;
                this.infoBar.Closed -= OnInfoBarClosed;

                this.infoBar.Dispose();
                this.infoBar = null;
            }
        }

        /// <summary>
        /// Action contexts other than the three known items are ignored.
        /// </summary>
        private void OnActionItemClicked(object sender, InfoBarActionItemClickedEventArgs e)
        {
            if (e.ActionContext == RatingPromptInfoBarActionItem.Rate)
            {
                this.events.OnRateClicked();
            }
            else if (e.ActionContext == RatingPromptInfoBarActionItem.Postpone)
            {
                this.events.OnPostponeClicked();
            }
            else if (e.ActionContext == RatingPromptInfoBarActionItem.Decline)
            {
                this.events.OnDeclineClicked();
            }
        }

        private void OnInfoBarClosed(object sender, EventArgs e)
        {
            // The sender is used instead of the field, and the field is cleared only when it holds
            // this same bar. OnClosed is raised in every case.
            var infoBar = (IInfoBar)sender;

            infoBar.ActionItemClicked -= OnActionItemClicked;
            infoBar.Closed -= OnInfoBarClosed;

            infoBar.Dispose();

            if (infoBar == this.infoBar)
                this.infoBar = null;

            this.events.OnClosed();
        }

        public void Dispose()
        {
            if (this.infoBar != null)
            {
                this.infoBar.ActionItemClicked -= OnActionItemClicked;
                this.infoBar.Closed -= OnInfoBarClosed;

                this.infoBar.Dispose();
                this.infoBar = null;
            }
        }
    }
}
