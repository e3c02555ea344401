/*
 * Suspends file reloading on an IVisualStudio from construction until disposal, so a using block
 * can bracket work during which reloads stay off.
 */
using System;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class FileReloadDisabler : IDisposable
    {
        private IVisualStudio visualStudio;
        private bool disabled;

        public FileReloadDisabler(IVisualStudio visualStudio)
        {
            this.visualStudio = visualStudio;
            visualStudio.DisableFileReload(true);
            disabled = true;
        }

        public void Dispose() 
        {
            // Repeated Dispose calls re-enable reloading only once.
            if (disabled)
            {
                visualStudio.DisableFileReload(false);
                disabled = false;
            }
        }
    }
}
