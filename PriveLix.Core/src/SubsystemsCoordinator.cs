/*
 * Decides when the rest of the add-in is attached to a working copy. Solution open, working-copy
 * root change and license registration change all lead to EnsureSubsystemsConnected. It compares
 * the current root directory with the connected one and raises OnConnectSubsystem when the root is
 * versioned and the license registered; solution closing, unload and root changes raise
 * OnDisconnectSubsystem. currentRoot is non-null only while subsystems are connected, and both
 * methods test it. The class also exposes the working-copy and repository root URLs and reports
 * when they change.
 */
using System;
using System.Windows.Forms;
using PriveLix.VS.Interface;
using ManagedSVN;

namespace PriveLix.Core
{
    public class SubsystemsCoordinator
    {
        public event MethodInvoker WCURLChanged;
        public event SubsystemConnectEventHandler OnConnectSubsystem;
        public event SubsystemDisconnectEventHandler OnDisconnectSubsystem;

        /// <summary>
        /// Reset to Unversioned on every disconnect and recomputed only when a new root is
        /// examined.
        /// </summary>
        public WcPathState WcRootPathState { get; private set; }
        public string WCRootURL { get; private set; }
        public string ReposRootURL { get; private set; }

        private readonly IProtector          protector;
        private readonly IWcRootControl      wcRootControl;
        private readonly IVisualStudio       visualStudio;
        private readonly IUpgradeWcNotifier  upgradeWcNotifier;

        /// <summary>
        /// Root directory that subsystems are currently connected to; null while disconnected.
        /// </summary>
        private string currentRoot = null;

        public SubsystemsCoordinator(IProtector protector, IWcRootControl wcRootControl, IVisualStudio visualStudio, IUpgradeWcNotifier upgradeWcNotifier)
        {
            this.protector     = protector;
            this.wcRootControl = wcRootControl;
            this.visualStudio  = visualStudio;
            this.upgradeWcNotifier = upgradeWcNotifier;
            this.WcRootPathState = WcPathState.Unversioned;
        }

        private void ProductRegistrationChanged(IProtector sender)
        {
            this.EnsureSubsystemsConnected();
        }

        public void Connect()
        {
            visualStudio.SolutionOpened += new EventHandler(SolutionOpened);
            visualStudio.SolutionClosing += new EventHandler(SolutionClosing);
            wcRootControl.WCRootChanged += new WCRootChangedEventHandler(WcRootChanged);
            protector.RegistrationChanged += new RegistrationChangedEventHandler(ProductRegistrationChanged);

            // Connecting subsytems because solution already open
            if (visualStudio.IsSolutionOpen())
            {
                EnsureSubsystemsConnected();
            }
        }

        public void Disconnect()
        {
            // Removal with new delegate instances works because delegates to the same method on
            // the same object compare equal.
            protector.RegistrationChanged -= new RegistrationChangedEventHandler(ProductRegistrationChanged);
            wcRootControl.WCRootChanged -= new WCRootChangedEventHandler(WcRootChanged);
            visualStudio.SolutionOpened -= new EventHandler(SolutionOpened);
            visualStudio.SolutionClosing -= new EventHandler(SolutionClosing);

            // Disconnecting subsytems because plugin is unloaded
            this.EnsureSubsystemsDisconnected(false);
        }

        private void SolutionOpened(object sender, EventArgs e)
        {
            this.EnsureSubsystemsConnected();
        }

        private void SolutionClosing(object sender, EventArgs e)
        {
            this.EnsureSubsystemsDisconnected(false);
        }

        private void WcRootChanged(IWcRootControl sender)
        {
            this.EnsureSubsystemsConnected();
        }

        public void RestartSubsystems()
        {
            EnsureSubsystemsDisconnected(true);
            wcRootControl.FlushCaches();
            // Disconnecting first clears currentRoot, so the reconnect below goes ahead even when
            // the root directory is unchanged.
            EnsureSubsystemsConnected();
        }

        private void EnsureSubsystemsConnected()
        {
            // Returns early when the root equals the connected one, including when both are null.
            // Example: when the root changes from one folder to another, the old connection is
            // dropped with keepSolution true, and the new one is connected only if its state is
            // Versioned.
            string wcRootDirectory = wcRootControl.GetWCRootDirectory();

            // If folder don't changed, we are don't need to disconnect and dont connect subsytems
            if (currentRoot == wcRootDirectory)
                return;

            // Disconnecting probably incorrect subsytem because folder is changed
            this.EnsureSubsystemsDisconnected(true);

            // Connecting current subsytems if new folder is correct
            if (wcRootDirectory != null)
            {
                this.WcRootPathState = GetPathState(wcRootDirectory);

                if (WcRootPathState == WcPathState.Versioned)
                {
                    // URLs are refreshed before the license check, so they describe a versioned
                    // root even while subsystems stay disconnected.
                    this.UpdateRootUrls(wcRootDirectory);

                    // connect subsystems only when license is registered
                    if (protector.IsRegistered())
                    {
                        // The event is raised without a null check, so a handler must be attached
                        // before Connect. An unregistered license leaves currentRoot null, so a
                        // later RegistrationChanged retries the connection.
                        OnConnectSubsystem(wcRootDirectory);
                        currentRoot = wcRootDirectory;
                    }
                }
                else if (this.WcRootPathState == WcPathState.UpgradeRequired)
                {
                    // currentRoot stays null for this state, so the notifier is called again on
                    // each later attempt for the same root.
                    this.upgradeWcNotifier.Notify(wcRootDirectory);
                }
            }
            else
            {
                this.WcRootPathState = WcPathState.Unversioned;
            }
        }

        private void EnsureSubsystemsDisconnected(bool keepSolution)
        {
            // The state is reset even when nothing was connected; the event fires only if a root
            // was connected, and at most once per connection.
            this.WcRootPathState = WcPathState.Unversioned;
            // Disconnecting subsytem from root if subsytem has been connection to root
            if (currentRoot != null)
            {
                currentRoot = null;
                OnDisconnectSubsystem(keepSolution);
            }
        }

        private static WcPathState GetPathState(string path)
        {
            using (Client client = new Client())
            {
                Client.PathState state = client.GetPathState(path);
                
                switch (state)
                {
                    case Client.PathState.Versioned: return WcPathState.Versioned;
                    case Client.PathState.Unversioned: return WcPathState.Unversioned;
                    case Client.PathState.UpgradeRequired: return WcPathState.UpgradeRequired;
                    case Client.PathState.CleanupRequired: return WcPathState.CleanupRequired;
                    default:
                        // Any PathState value without a case here throws instead of being mapped.
                        throw new Exception("Unknown Client.PathState value.");
                }
            }
        }

        private void UpdateRootUrls(string path)
        {
            using (Client client = new Client())
            {
                this.WCRootURL = client.GetURL(path);
                this.ReposRootURL = client.GetRepositoryRootURL(path);
            }
        }

        public void InvalidateWcUrls()
        {
            // Acts only while connected to a versioned root; WCURLChanged is raised only when
            // either URL differs from the stored one.
            if (this.WcRootPathState == WcPathState.Versioned && this.currentRoot != null)
            {
                using (Client client = new Client())
                {
                    string root = client.GetURL(this.currentRoot);
                    string reposRoot = client.GetRepositoryRootURL(this.currentRoot);

                    if (root != this.WCRootURL || reposRoot != this.ReposRootURL)
                    {
                        this.WCRootURL = root;
                        this.ReposRootURL = reposRoot;
                        if (this.WCURLChanged != null)
                            this.WCURLChanged();
                    }
                }
            }
        }
    }
}
