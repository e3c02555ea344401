/*
 * Subscribes the locking handler to the IDE's query-edit-files event on connect and unsubscribes
 * it on disconnect, so edit checks reach the handler only while the subsystem is connected.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core {
    public class LockingSubsystem : ISubsystem {
        readonly IVisualStudio visualStudio;
        readonly LockingHandler lockingHandler;

        public LockingSubsystem(IVisualStudio visualStudio, LockingHandler lockingHandler) {
            this.visualStudio = visualStudio;
            this.lockingHandler = lockingHandler;
        }

        /// <summary>
        /// Each call adds another subscription, so a second connect without a disconnect in between
        /// would make the handler run twice per query.
        /// </summary>
        public void ConnectSubsystem(string wcroot) {
            visualStudio.QueryEditFiles += lockingHandler.OnQueryEditFiles;
        }

        public void DisconnectSubsystem(bool keepSolution) {
            visualStudio.QueryEditFiles -= lockingHandler.OnQueryEditFiles;
        }
    }
}
