/*
 * Wires one adapter's ProcessMessage event to up to three handlers for the span of one connection.
 * ConnectSubsystem sets the executor's working copy root, resets the controller, subscribes the
 * handlers and then connects the adapter. DisconnectSubsystem undoes these steps in reverse order.
 * The two attached flags record which optional handlers were subscribed, so the same ones are
 * removed even if the options change while connected.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    /// <summary>
    /// While a working copy is connected, passes the file operation messages of Visual Studio to
    /// the file operations controller, and to the message logger and the code recorder when the
    /// runtime options under the Visual Studio user key (PriveLix\LogFileOperations,
    /// PriveLix\RecordFileOperations) ask for them.
    /// </summary>
    public class FileOperationsSubsystem : ISubsystem
    {
        private readonly FileOperationsAdapter adapter;
        private readonly IFileOperationsExecutor executor;
        private readonly FileOperationsController controller;
        private readonly IFileOperationsController fileOpLogger;
        private readonly IFileOperationsController fileOpCodeRecorder;
        private readonly IVisualStudio visualStudio;
        /// <summary>
        /// Set on each connect from the runtime options and read on disconnect, so an
        /// unsubscription always matches a subscription.
        /// </summary>
        private bool loggerAttached;
        private bool recorderAttached;

        public FileOperationsSubsystem(FileOperationsAdapter adapter, IFileOperationsExecutor executor, FileOperationsController controller,
            IFileOperationsController fileOpLogger, IFileOperationsController fileOpCodeRecorder, IVisualStudio visualStudio)
        {
            this.adapter = adapter;
            this.executor = executor;
            this.controller = controller;
            this.fileOpLogger = fileOpLogger;
            this.fileOpCodeRecorder = fileOpCodeRecorder;
            this.visualStudio = visualStudio;
        }

        public void ConnectSubsystem(string wcroot)
        {
            this.executor.SetWorkingCopyRoot(wcroot);
            // The controller is reset before any message can reach it, since the adapter is
            // connected only at the end.
            this.controller.ToInitialState();

            // Options are read once per connection, so a changed option takes effect on the next
            // connect.
            this.loggerAttached = IsRuntimeOptionSet("LogFileOperations");
            this.recorderAttached = IsRuntimeOptionSet("RecordFileOperations");
            if (this.loggerAttached)
            {
                this.adapter.ProcessMessage += this.fileOpLogger.ProcessMessage;
            }
            if (this.recorderAttached)
            {
                this.adapter.ProcessMessage += this.fileOpCodeRecorder.ProcessMessage;
            }
            // Multicast delegates run in subscription order, so the logger and recorder see each
            // message before the controller does.
            this.adapter.ProcessMessage += this.controller.ProcessMessage;
            this.adapter.Connect();
        }

        public void DisconnectSubsystem(bool keepSolution)
        {
            // Disconnecting first stops new messages before the handlers are removed.
            this.adapter.Disconnect();
            this.adapter.ProcessMessage -= this.controller.ProcessMessage;
            if (this.recorderAttached)
            {
                this.adapter.ProcessMessage -= this.fileOpCodeRecorder.ProcessMessage;
            }
            if (this.loggerAttached)
            {
                this.adapter.ProcessMessage -= this.fileOpLogger.ProcessMessage;
            }
            // Cleared only after the handlers are gone, so no handler sees a null root during a
            // message.
            this.executor.SetWorkingCopyRoot(null);
        }

        private bool IsRuntimeOptionSet(string optionName)
        {
            // Without a user registry root, both options count as off.
            return this.visualStudio.UserRegistryRoot != null
                && OptionsAccessor.GetRuntimeOptionBool(this.visualStudio.UserRegistryRoot, optionName);
        }
    }
}
