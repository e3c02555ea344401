/*
 * Supplies source-control status for paths in an open folder by passing each path to an
 * ISccStatusProvider and wrapping the glyph it reports. Dispose only clears RootFolder.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell.SccIntegration;
using PriveLix.Utils;

namespace PriveLix.VS
{
    public class OpenFolderProvider : IVsSccFolderProvider, IDisposable
    {
        private readonly ISccStatusProvider sccStatusProvider;

        public string RootFolder { get; private set; }

        public OpenFolderProvider(string rootFolder, ISccStatusProvider sccStatusProvider)
        {
            this.RootFolder = rootFolder;
            this.sccStatusProvider = sccStatusProvider;
        }

        public void Dispose()
        {
            if (this.RootFolder != null)
            {
                this.RootFolder = null;
            }
        }

        /// <summary>
        /// The glyph is computed synchronously, so the returned task is already complete. The raw
        /// icon and state values are cast directly to VsStateIcon and __SccStatus.
        /// </summary>
        public Task<SccItemStatus> GetSccStatusAsync(string absolutePath, CancellationToken cancellationToken)
        {
            this.sccStatusProvider.GetSccGlyph(absolutePath, out var icon, out var state);
            return Task.FromResult(new SccItemStatus((__SccStatus)state, (VsStateIcon)icon));
        }
    }
}
