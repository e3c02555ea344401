/*
 * Forwards folder source-control requests from the environment to a binder taken from the
 * source-control provider service. Bind requests are moved to the main thread before they are
 * handed on, and their result is returned unchanged. Handlers for binding and status changes are
 * attached directly to that inner binder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.SccIntegration;
using Microsoft.VisualStudio.Threading;

namespace PriveLix.VS
{
    /// <summary>
    /// <see cref="IVsSccFolderProviderBinder"/> service implementation. Responds to Source Control initialization requests
    /// from Visual Studio when a folder is opened.
    /// </summary>
    [Export(typeof(IVsSccFolderProviderBinder))]
    public class OpenFolderProviderBinder : IVsSccFolderProviderBinder
    {
        /// <summary>
        /// Resolved on first access from an event accessor or BindAsync, not during construction.
        /// </summary>
        private readonly Lazy<IVsSccFolderProviderBinder> binderImpl;
        private readonly JoinableTaskContext joinableTaskContext;

        [ImportingConstructor]
        public OpenFolderProviderBinder([Import(typeof(SVsServiceProvider))] IServiceProvider serviceProvider,
                                 JoinableTaskContext joinableTaskContext)
        {
            this.binderImpl = serviceProvider.GetServiceLazy<SSccProviderService, IVsSccFolderProviderBinder>(true);
            this.joinableTaskContext = joinableTaskContext;
        }

        /// <inheritdoc />
        public event EventHandler<SccBindingChangedEventArgs> SccBindingsChanged
        {
            // Reading Value here resolves the inner binder on whatever thread subscribes, so it
            // may happen before any bind call.
            add
            {
                binderImpl.Value.SccBindingsChanged += value;
            }
            remove
            {
                binderImpl.Value.SccBindingsChanged -= value;
            }
        }

        /// <inheritdoc />
        public event EventHandler<SccStatusChangedEventArgs> SccStatusChanged
        {
            add
            {
                binderImpl.Value.SccStatusChanged += value;
            }
            remove
            {
                binderImpl.Value.SccStatusChanged -= value;
            }
        }

        /// <inheritdoc />
        public async Task<IEnumerable<IVsSccFolderProvider>> BindAsync(string rootFolder, CancellationToken cancellationToken)
        {
            // A token that is already cancelled throws here, before the inner binder is called.
            await joinableTaskContext.Factory.SwitchToMainThreadAsync(cancellationToken);

            // Value is read after the switch, so a first resolution here happens on the main
            // thread.
            var binder = await this.binderImpl.Value.BindAsync(rootFolder, cancellationToken);
            return binder;
        }
    }
}
