/*
 * Wraps one IDE merge window, identified by its merge service cookie, and exposes its caption,
 * activation and closing through the window frame. The constructor subscribes to the frame's
 * events. When the frame closes, the wrapper drops that subscription and then, on the main thread,
 * queries the merge state, raises Closed with true only for Accepted, and unregisters the cookie.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using PriveLix.Utils;

namespace PriveLix.VS
{
    public class MergeWindow : Interface.IMergeWindow, Interface.IWindowFrameEvents
    {
        readonly WindowFrame windowFrame;
        readonly IVsFileMergeService mergeService;
        readonly int mergeWindowCookie;
        IDisposable frameNotifySubscription;

        // The frames of the merge windows open now (WindowFrame.IsMergeWindow).
        static readonly System.Collections.Generic.HashSet<IVsWindowFrame> openFrames = new System.Collections.Generic.HashSet<IVsWindowFrame>();

        internal static bool IsOpenMergeWindowFrame(IVsWindowFrame frame)
        {
            return openFrames.Contains(frame);
        }

        public MergeWindow(WindowFrame windowFrame, IVsFileMergeService mergeService, int mergeWindowCookie)
        {
            this.windowFrame = windowFrame;
            this.mergeService = mergeService;
            this.mergeWindowCookie = mergeWindowCookie;

            this.frameNotifySubscription = this.windowFrame.Subscribe(this);
            openFrames.Add(windowFrame.Frame);
        }

        public void SetCaption(string caption)
        {
            windowFrame.SetOwnerCaption(caption);
        }

        public void Activate()
        {
            windowFrame.Show();
        }

        public void Close()
        {
            windowFrame.CloseNoSave();
        }

        public event Interface.MergeWindowClosedDelegate Closed;

        /// <summary>
        /// GetMergeWindowState casts the service's integer straight to this enum, so the names
        /// depend on these exact values.
        /// </summary>
        enum MergeWindowState
        {
            NotFound = -1,
            Running = 0,
            Cancelled = 1,
            Accepted = 2,
            Saved = 3,
        };

        MergeWindowState GetMergeWindowState()
        {
            mergeService.QueryMergeWindowState(mergeWindowCookie, out int state, out _);
            var windowState = (MergeWindowState)state;
            return windowState;
        }

        void HandleWindowClose()
        {
            try
            {
                var state = GetMergeWindowState();
                // Closed gets false for every state other than Accepted, including Saved and
                // Cancelled. The cookie is unregistered after the handlers run, and an exception
                // from the query, a handler or the unregister call is logged and skips the
                // remaining steps.
                Closed?.Invoke(this, state == MergeWindowState.Accepted);
                mergeService.UnregisterMergeWindow(mergeWindowCookie);
            }
            catch (Exception ex)
            {
                Log.ReportException(ex);
            }
        }

        #region IWindowFrameEvents

        public void OnVisibilityChanged()
        {
        }

        /// <summary>
        /// The subscription is disposed and set to null first, so a repeated close notification
        /// does not dispose it twice. The rest runs later on the main thread, and FileAndForget
        /// reports any failure under the given name rather than returning it to the caller.
        /// </summary>
        public void OnClose()
        {
            if (frameNotifySubscription != null)
            {
                frameNotifySubscription.Dispose();
                frameNotifySubscription = null;
            }
            openFrames.Remove(windowFrame.Frame);

            var jtf = ThreadHelper.JoinableTaskFactory;
            jtf.RunAsync(async () =>
            {
                await jtf.SwitchToMainThreadAsync(true);

                HandleWindowClose();
            }).FileAndForget("PriveLix/MergeWindow/OnClose()");
        }

        #endregion
    }
}
