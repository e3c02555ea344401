/*
 * COM-visible service contract that returns a WpfTextManager.
 */
using System.Runtime.InteropServices;

namespace PriveLix.VS
{
    [ComVisible(true), Guid("9A13A70C-D57A-4823-8BBC-72A18F0A8CFA")]
    public interface IQuickDiffService
    {
        WpfTextManager GetTextManager();
    }
}
