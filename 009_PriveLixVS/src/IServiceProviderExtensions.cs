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
    }
}
