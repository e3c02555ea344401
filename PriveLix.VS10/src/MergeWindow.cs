/*
 * Wraps a registered merge window frame. Callers can set its caption, show it or close it, and get
 * one Closed callback that says whether the merge was accepted. The constructor advises the frame.
 * When the frame reports that it closed, OnShow unadvises and posts HandleWindowClose to the
 * current dispatcher. That method queries the merge state by cookie, raises Closed and then
 * unregisters the window. Failures on this path are logged instead of reaching the shell.
 */
using System;
using System.Windows.Threading;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.VS;
using PriveLix.VS.Interface;
using PriveLix.Utils;

namespace PriveLix.VS10
{
    public class MergeWindow : IMergeWindow, IVsWindowFrameNotify
    {
        private readonly WindowFrame windowFrame;
        private readonly IVsFileMergeService mergeService;
        private readonly int mergeWindowCookie;
        private readonly uint frameNotifyCookie;

        public MergeWindow(IVsWindowFrame windowFrame, IVsFileMergeService mergeService, int mergeWindowCookie)
        {
            this.windowFrame = new WindowFrame(windowFrame);
            this.mergeService = mergeService;
            this.mergeWindowCookie = mergeWindowCookie;
            this.windowFrame.Advise(this, out this.frameNotifyCookie);
        }

        public void SetCaption(string caption)
        {
            this.windowFrame.SetOwnerCaption(caption);
        }

        public void Activate()
        {
            this.windowFrame.Show();
        }

        public void Close()
        {
            // Closes the frame without a save prompt; Closed then follows through OnShow.
            this.windowFrame.CloseNoSave();
        }

        public event MergeWindowClosedDelegate Closed;

        #region Merge window requires custom close handling

        /// <summary>
        /// Matches the integer codes from QueryMergeWindowState. Codes outside this list still cast
        /// and compare unequal to Accepted.
        /// </summary>
        private enum MergeWindowState
        {
            NotFound = -1,
            Running = 0,
            Cancelled = 1,
            Accepted = 2,
            Saved = 3
        }

        /// <summary>
        /// The state message is discarded; only the numeric code is used.
        /// </summary>
        private MergeWindowState GetMergeWindowState()
        {
            string stateMessage;
            int mergeWindowStateCode;
            this.mergeService.QueryMergeWindowState(this.mergeWindowCookie, out mergeWindowStateCode, out stateMessage);
            var state = (MergeWindowState)mergeWindowStateCode;
            return state;
        }

        /// <summary>
        /// Closed receives true only for Accepted; Cancelled, Saved, Running and NotFound all give
        /// false. Unregistration comes after the event, so if a handler throws, unregistration is
        /// skipped and the exception is logged.
        /// </summary>
        private void HandleWindowClose()
        {
            try
            {
                var result = GetMergeWindowState();

                if (this.Closed != null)
                    this.Closed.Invoke(this, result == MergeWindowState.Accepted);

                this.mergeService.UnregisterMergeWindow(this.mergeWindowCookie);
            }
            catch (Exception exception)
            {
                Log.ReportException(exception);
            }
        }

        #endregion

        #region IVsWindowFrameNotify implementation

        public int OnShow(int fShow)
        {
            switch ((__FRAMESHOW)fShow)
            {
                case __FRAMESHOW.FRAMESHOW_WinClosed:
                    try
                    {
                        this.windowFrame.Unadvise(this.frameNotifyCookie);

                        // Posting to the dispatcher of the thread that raised OnShow runs the
                        // state query and Closed handlers after this notification returns, not
                        // inside it.
                        Action action = HandleWindowClose;
                        Dispatcher.CurrentDispatcher.BeginInvoke(action);
                    }
                    catch (Exception exception)
                    {
                        Log.ReportException(exception);
                    }
                    break;
            }
            return VSConstants.S_OK;
        }

        public int OnMove()
        {
            return VSConstants.S_OK;
        }

        public int OnSize()
        {
            return VSConstants.S_OK;
        }

        public int OnDockableChange(int fDockable)
        {
            return VSConstants.S_OK;
        }

        #endregion
    }
}
