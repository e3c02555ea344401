/*
 * Opens a web address by passing the string directly to Process.Start.
 */
using System.Diagnostics;

namespace PriveLix.Core
{
    public class OpenWebInterfaceExecutor : IOpenWebInterfaceExecutor
    {
        public void Open(string url)
        {
            Process.Start(url);
        }
    }
}
