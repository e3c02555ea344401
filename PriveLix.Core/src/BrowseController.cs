/*
 * Shows a modal repository browse dialog and keeps the URL the user picked. Exec builds a
 * BrowseModel on the controller's Client and lets BrowseControllerImpl connect to the initial URL.
 * It then hooks the dialog's Loaded and BeforeExpand events for the life of the dialog and reads
 * the selection only when the dialog returns true. Login requests from the client are answered by
 * OnSimpleAuth. Dispose detaches that handler and disposes the client, so Exec must not run after
 * Dispose.
 */
using System;
using System.Windows.Forms;
using ManagedSVN;

namespace PriveLix.Core
{
    public class BrowseController : IDisposable
    {
        private readonly string initialUrl;
        private readonly IBrowseDialog browseDialog;
        private readonly IWin32Window parentWindow;

        /// <summary>
        /// One client serves every Exec and stays subscribed to SimpleAuth until Dispose.
        /// </summary>
        private readonly Client client;

        /// <summary>
        /// Stays null until a dialog closes with a true result; GetSelectedUrl returns it as is.
        /// </summary>
        private string selectedUrl;

        private readonly PriveLix.VS.Interface.IUIFactory uiFactory;

        // The newer form: logins are asked in the host's credentials view.
        public BrowseController(PriveLix.VS.Interface.IUIFactory uiFactory, string initialUrl, IBrowseDialog browseDialog, IWin32Window parentWindow)
            : this(initialUrl, browseDialog, parentWindow)
        {
            // A non-null factory makes OnSimpleAuth use the host credentials prompt instead of the
            // WinForms dialog.
            this.uiFactory = uiFactory;
        }

        public BrowseController(string initialUrl, IBrowseDialog browseDialog, IWin32Window parentWindow)
        {
            this.initialUrl = initialUrl;
            this.browseDialog = browseDialog;
            this.parentWindow = parentWindow;

            this.client = new Client();

            client.SimpleAuth += OnSimpleAuth;
        }

        public void Exec()
        {
            using (BrowseModel model = new BrowseModel(client))
            {
                BrowseControllerImpl impl = new BrowseControllerImpl(model, browseDialog);

                // BeforeLoaded returns false only for a canceled connection, so no dialog is
                // shown; other errors propagate out of Exec.
                if (!impl.BeforeLoaded(initialUrl))
                {
                    // Ok, Cancel it is...
                    return;
                }

                // The finally unhooks both handlers even if the dialog throws, so the dialog stops
                // calling into this impl.
                try
                {
                    browseDialog.Loaded += impl.OnLoaded;
                    browseDialog.BeforeExpand += impl.OnBeforeExpand;

                    if (browseDialog.ShowModalDialog(parentWindow))
                        selectedUrl = impl.GetSelectedUrl();
                }
                finally
                {
                    browseDialog.BeforeExpand -= impl.OnBeforeExpand;
                    browseDialog.Loaded -= impl.OnLoaded;
                }
            }
        }

        public string GetSelectedUrl()
        {
            return selectedUrl;
        }

        public void Dispose()
        {
            client.SimpleAuth -= OnSimpleAuth;
            client.Dispose();
        }

        /// <summary>
        /// Returns the credentials the client should use for the given realm.
        /// </summary>
        private SimpleCredentials OnSimpleAuth(string realm, SimpleCredentials initialCreds)
        {
            if (uiFactory != null)
            {
                try
                {
                    // Credentials are converted between the two SimpleCredentials types; null
                    // initial credentials become null user and password with saving off.
                    var creds = PromptCredentials.AskSimpleCredentials(uiFactory, realm, new PriveLix.Subversion.SimpleCredentials(initialCreds?.User, initialCreds?.Pass, initialCreds != null && initialCreds.MaySave));
                    return new SimpleCredentials(creds.User, creds.Pass, creds.MaySave);
                }
                catch (OperationCanceledException)
                {
                    // A canceled prompt yields empty credentials instead of an exception.
                    return new SimpleCredentials();
                }
            }

            // The dialog's own window is preferred as owner so the login box sits above the browse
            // dialog, falling back to the parent window.
            IWin32Window win = this.browseDialog.Window ?? parentWindow;
            return SimpleAuthDialog.AskSimpleCredentials(win, realm, initialCreds);
        }
    }
}
