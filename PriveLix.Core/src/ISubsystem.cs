/*
 * Declares a subsystem that is connected with a working copy root and disconnected with a
 * keepSolution flag, plus matching delegates.
 */
namespace PriveLix.Core
{
    public delegate void SubsystemConnectEventHandler(string wcroot);
    public delegate void SubsystemDisconnectEventHandler(bool keepSolution);
    
    public interface ISubsystem
    {
        void ConnectSubsystem(string wcroot);
        void DisconnectSubsystem(bool keepSolution);
    }
}
