/*
 * Exports an SCC folder provider binder through MEF that forwards every event subscription and
 * bind request to the object published as SSccProviderService. The target is looked up once in the
 * importing constructor. If the service is absent, every member then throws
 * NullReferenceException. If the object does not implement the interface, the constructor throws
 * InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.SccIntegration;
using PriveLix.VS;

namespace PriveLix.VS10
{
    [Export(typeof(IVsSccFolderProviderBinder))]
    public class OpenFolderProviderBinder : IVsSccFolderProviderBinder
    {
        private readonly IVsSccFolderProviderBinder binderImpl;

        [ImportingConstructor]
        public OpenFolderProviderBinder([Import(typeof(SVsServiceProvider))] IServiceProvider serviceProvider)
        {
            // Do not depend on SVsSccProvider (ISccProviderService) service because it could be unavailable in
            // remote scenarios. SCC bindings are explicitly published by PriveLix through the SSccProviderService.
            this.binderImpl = (IVsSccFolderProviderBinder)serviceProvider.GetService(typeof(SSccProviderService));
        }

        #region IVsSccFolderProviderBinder Members

        /// <summary>
        /// Handlers are attached directly to the target, so the sender they see is whatever the
        /// target passes.
        /// </summary>
        public event EventHandler<SccBindingChangedEventArgs> SccBindingsChanged
        {
            add { this.binderImpl.SccBindingsChanged += value; }
            remove { this.binderImpl.SccBindingsChanged -= value; }
        }

        public event EventHandler<SccStatusChangedEventArgs> SccStatusChanged
        {
            add { this.binderImpl.SccStatusChanged += value; }
            remove { this.binderImpl.SccStatusChanged -= value; }
        }

        /// <summary>
        /// The target's task, including its cancellation behaviour, is returned unchanged.
        /// </summary>
        public Task<IEnumerable<IVsSccFolderProvider>> BindAsync(string rootFolder, CancellationToken cancellationToken)
        {
            return this.binderImpl.BindAsync(rootFolder, cancellationToken);
        }

        #endregion
    }
}
