/*
 * Turns the SingleSolution UI context on when the subsystem connects and off when it disconnects;
 * the working copy root and the keepSolution flag are not used.
 */
using PriveLix.VS.Interface;
using PriveLix.Utils;

namespace PriveLix.Core
{
    public class UIContextSubsystem : ISubsystem
    {
        private readonly IUIContextManager uiContextManager;

        public UIContextSubsystem(IUIContextManager uiContextManager)
        {
            this.uiContextManager = uiContextManager;
        }

        public void ConnectSubsystem(string wcroot)
        {
            uiContextManager.SetUIContext(UIContext.SingleSolution, true);
        }

        public void DisconnectSubsystem(bool keepSolution)
        {
            uiContextManager.SetUIContext(UIContext.SingleSolution, false);
        }
    }
}
