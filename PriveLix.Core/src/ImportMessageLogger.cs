/*
 * Wraps an ILogger so a caller can capture import output by subscribing to OnLogMessage.
 * ShowMessage still always reaches the wrapped logger.
 */
using System.Windows.Forms;

namespace PriveLix.Core
{
    // Forwards log output to OnLogMessage subscribers, or to the wrapped logger when there are none
    public class ImportMessageLogger : ILogger
    {
        /// <summary>
        /// This is dereferenced unconditionally by ShowMessage and by the no-subscriber path of
        /// LogOutput.
        /// </summary>
        private readonly ILogger logger;

        public ImportMessageLogger( ILogger logger )
        {
            this.logger = logger;
        }

        #region ILogger Members

        public void ShowMessage(string message)
        {
            this.logger.ShowMessage(message);
        }

        public event OnLogMessageHandler OnLogMessage;

        public void LogOutput(string message)
        {
            // When any subscriber is attached, the wrapped logger gets nothing from LogOutput.
            if ( OnLogMessage != null )
            {
                OnLogMessage.Invoke( message );
            }
            else
            {
                this.logger.LogOutput( message );
            }
        }
        #endregion
    }
}
