/*
 * Minimal operation site for running an action without a full host. Execute builds one around a
 * parent window and an output window, runs the action synchronously, and shows any exception's
 * message in an error box instead of rethrowing. Progress and status calls do nothing, and the
 * auth callbacks, the UI factory and the thread helper all come back as null, so an action run
 * through it gets null for each.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PriveLix.Subversion;
using PriveLix.VS.Interface;
using System.Windows.Forms;

namespace PriveLix.Core
{
    public class SimpleOperationSite : IOperationExecutorSite
    {
        private readonly IWin32Window parentWindow;

        /// <summary>
        /// Private, so sites come only from Execute.
        /// </summary>
        private SimpleOperationSite(IWin32Window parentWindow, IOutputWindow outputWindow)
        {
            OutputWindow = outputWindow;
            this.parentWindow = parentWindow;
        }

        #region IOperationExecutorSite Members

        public IOutputWindow OutputWindow
        {
            get; private set;
        }

        public void ShowErrorMessageBox(string message)
        {
            MessageBox.Show(parentWindow, message, "PriveLix", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void SetProgress(int lineNumber, string lineText)
        {
        }

        public void SetProgress(string text)
        {
        }

        public void ReportProgress(long progressDelta)
        {
        }

        // A site without a host: no status bar, no prompts.
        public void SetStatusText(string text)
        {
        }

        /// <summary>
        /// Returns null, so an action that asks this site for Subversion authentication callbacks
        /// gets none.
        /// </summary>
        public SvnAuthCallbacks SvnAuthCallbacks
        {
            get { return null; }
        }

        public Task<IUIFactory> GetUIFactoryAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult<IUIFactory>(null);
        }

        public IThreadHelper ThreadHelper
        {
            get { return null; }
        }

        #endregion



        public static void Execute(Action<IOperationExecutorSite> action, IWin32Window parent, IOutputWindow outputWindow)
        {
            SimpleOperationSite site = new SimpleOperationSite(parent, outputWindow);

            try
            {
                // The action runs on the calling thread, and Execute returns only after it
                // finishes or fails.
                action(site);
            }
            catch (Exception ex)
            {
                // Only the exception's Message is shown, owned by the parent window; the exception
                // is neither logged nor rethrown, so the caller cannot tell that the action
                // failed.
                site.ShowErrorMessageBox(ex.Message);
            }

        }

    }
}
