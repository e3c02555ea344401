/*
 * Declares a single notification call that takes a working copy root path.
 */
namespace PriveLix.Core
{
    public interface IUpgradeWcNotifier
    {
        void Notify(string wcroot);
    }
}
