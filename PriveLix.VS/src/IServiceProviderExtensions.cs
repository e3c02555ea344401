/*
 * Helpers for getting services out of an IServiceProvider. Composition services are resolved
 * through the IComponentModel obtained from SComponentModel. The Lazy variants defer that lookup
 * until Value is first read, and with isThreadSafe false the Lazy does no locking, so concurrent
 * first reads are not synchronized.
 */
using System;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell;

namespace PriveLix.VS
{
    internal static class IServiceProviderExtensions
    {
        public static TInterface GetCompositionService<TInterface>(this IServiceProvider serviceProvider)
            where TInterface : class
        {
            var sComponentModel = serviceProvider.GetService<SComponentModel, IComponentModel>();
            return sComponentModel.GetService<TInterface>();
        }

        public static Lazy<TInterface> GetCompositionServiceLazy<TInterface>(this IServiceProvider serviceProvider, bool isThreadSafe = false)
            where TInterface : class
        {
            return new Lazy<TInterface>(() => serviceProvider.GetCompositionService<TInterface>(), isThreadSafe);
        }

        public static Lazy<TInterface> GetServiceLazy<TService, TInterface>(this IServiceProvider serviceProvider, bool isThreadSafe = false)
            where TService : class
            where TInterface : class
        {
            return new Lazy<TInterface>(() => serviceProvider.GetService<TService, TInterface>(), isThreadSafe);
        }
    }
}
