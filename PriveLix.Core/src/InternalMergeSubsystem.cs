/*
 * Adapts the internal merge controller to the subsystem lifecycle. The constructor only stores the
 * four dependencies. ConnectSubsystem hands the service, status provider and Visual Studio handle
 * to the controller, and DisconnectSubsystem detaches it. A connected flag gates Invalidate, so
 * the controller is invalidated only between a connect and the next disconnect.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class InternalMergeSubsystem : ISubsystem
    {
        # region Construction

        public InternalMergeSubsystem(IInternalMergeController internalMergeController, IInternalMergeService internalMergeService, IStatusProvider statusProvider, IVisualStudio visualStudio)
        {
            this.internalMergeController = internalMergeController;
            this.internalMergeService = internalMergeService;
            this.statusProvider = statusProvider;
            this.visualStudio = visualStudio;
            // Starts disconnected, so Invalidate calls made before ConnectSubsystem do nothing.
            connected = false;
        }

        #endregion

        #region Implemention of ISubsystem

        public void ConnectSubsystem(string wcroot)
        {
            // wcroot is not used here; the controller gets only the dependencies captured at
            // construction.
            this.internalMergeController.Connect(this.internalMergeService, this.statusProvider, this.visualStudio);
            connected = true;
        }

        public void DisconnectSubsystem(bool keepSolution)
        {
            this.internalMergeController.Disconnect();
            connected = false;
        }

        public void Invalidate()
        {
            if (connected)
            {
                this.internalMergeController.Invalidate();
            }
        }

        #endregion

        #region Fields

        private IInternalMergeController internalMergeController;
        private IInternalMergeService internalMergeService;
        private IStatusProvider statusProvider;
        private IVisualStudio visualStudio;
        private bool connected;
        
        #endregion
    }
}
