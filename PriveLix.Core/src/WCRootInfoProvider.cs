/*
 * Exposes the coordinator's working-copy root state, root URL and repository root URL, and
 * re-raises its WCURLChanged event as its own. The subscription made in the constructor lasts
 * until the first Dispose; later calls return early.
 */
using System;
using PriveLix.Subversion;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class WCRootInfoProvider : IWCRootInfoProvider, IDisposable
    {
        private readonly ICoordinator subsystemsCoordinator;
        private bool disposed;

        public WCRootInfoProvider(ICoordinator subsystemsCoordinator)
        {
            this.subsystemsCoordinator = subsystemsCoordinator;
            this.disposed = false;

            this.subsystemsCoordinator.WCURLChanged += OnWcUrlChanged;
        }

        public WcPathState IntegralWcRootState => this.subsystemsCoordinator.WcRootPathState;
        public string WCRootURL => this.subsystemsCoordinator.WCRootURL;
        public string ReposRootURL => this.subsystemsCoordinator.ReposRootURL;

        public event Action? WCURLChanged;

        private void OnWcUrlChanged()
        {
            this.WCURLChanged?.Invoke();
        }

        public void Dispose()
        {
            if (this.disposed)
                return;

            this.disposed = true;

            // Removing the handler stops the coordinator from holding this provider through its
            // event.
            this.subsystemsCoordinator.WCURLChanged -= OnWcUrlChanged;
        }
    }
}
