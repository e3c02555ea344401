/*
 * Shows the upgrade reminder for a working-copy root: the output window is cleared first, so only
 * the reminder is visible, and then the window is activated.
 */
using PriveLix.VS.Interface;


namespace PriveLix.Core
{
	internal class UpgradeWcNotifier : IUpgradeWcNotifier
	{
		private readonly IOutputWindow outputWindow;

		public UpgradeWcNotifier( IOutputWindow outputWindow )
		{
			this.outputWindow = outputWindow;
		}

		#region IUpgradeWcNotifier Members

		public void Notify( string wcroot )
		{
			outputWindow.Clear();
			outputWindow.Write( UpgradeWcMessages.ReminderMessage( wcroot ) );
			outputWindow.Activate( true, ActivateWindow.Last );
		}

		#endregion
	}
}
