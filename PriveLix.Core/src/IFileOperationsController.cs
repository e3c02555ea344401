using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public interface IFileOperationsController
    {
        /// <summary>
        /// Processes the message.
        /// </summary>
        /// <param name="message">The message.</param>
        void ProcessMessage(IMessage message);
    }    
}
