/*
 * Interface with a single method, Open, that takes a URL string.
 */
namespace PriveLix.Core
{
    public interface IOpenWebInterfaceExecutor
    {
        void Open(string url);
    }
}
