/*
 * A started process that can be brought to the front or awaited asynchronously.
 */
using System.Threading;
using System.Threading.Tasks;

namespace PriveLix.TSVN
{
    public interface ITortoiseSvnProcess
    {
        bool TryFocus();
        Task WaitForExitAsync(CancellationToken cancellationToken);
    }
}
