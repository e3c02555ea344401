using System.Threading;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Shell;

namespace PriveLix.VS
{
    public class PriveLixPackage : AsyncPackage
    {
        protected override async Task InitializeAsync(CancellationToken cancellationToken, System.IProgress<ServiceProgressData> progress)
        {
            // Doing this in order to force loading the SVN SCC provider service
            await this.GetServiceAsync<SSccProviderService, ISccProviderService>();
        }
    }
}
