/*
 * Declares a Connect and Disconnect pair with no parameters.
 */
using ManagedSVN;

namespace PriveLix.Core
{
    public interface IStatusAdapter
    {
        void Connect();
        void Disconnect();
    }
}
