using System;
using System.Windows.Threading;

namespace PriveLix.VS
{
    /// <summary>
    /// Runs the callback once when the UI thread next becomes idle; further requests before then
    /// are folded into that one run.
    /// </summary>
    internal class AppIdleCallback
    {
        private readonly Action callback;
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        private bool pending;

        public AppIdleCallback(Action callback)
        {
            this.callback = callback;
        }

        public void CallOnceOnIdle()
        {
            if (pending)
                return;
            pending = true;
            dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                pending = false;
                callback();
            }));
        }
    }
}
