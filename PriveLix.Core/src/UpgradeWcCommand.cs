/*
 * Menu command that saves all documents and then runs the working-copy upgrade through
 * UpgradeWcController while a status dialog is shown. It is enabled only when the base status is
 * enabled and the coordinator reports that the root requires an upgrade.
 */
using System;
using System.Windows.Forms;
using PriveLix.VS.Interface;

using PriveLix.Utils;

namespace PriveLix.Core
{
	/// <summary>
	/// Visual Studio command for upgrading of the working copy to SVN 1.7 format.
	/// </summary>
	public class UpgradeWcCommand : VisualStudioCommand
	{

		private readonly Control uiThreadControl;

		/// <inheritdoc />
		public UpgradeWcCommand( CommandContext ctx )
			: base( ctx )
		{
			// CreateControl gives the control a handle on the constructing thread, and the thread
			// switcher later uses that control.
			this.uiThreadControl = new Control();
			uiThreadControl.CreateControl();
		}

		/// <inheritdoc />
		public override void Exec()
		{
			// If saving fails or is refused, the upgrade does not start.
			if( !Context.VisualStudio.SaveAll() )
				return;

			IThreadSwitcher uiSwitcher = new UIThreadSwitcher( uiThreadControl );
			using( OperationStatusDialog statusDialog = new OperationStatusDialog() )
			{
				using( UpgradeWcController controller = new UpgradeWcController( statusDialog, Context, uiSwitcher ) )
				{
					controller.Exec();
				}
			}
		}

		/// <inheritdoc />
		public override CommandStatus GetStatus()
		{
			if( base.GetStatus() != CommandStatus.Enabled )
				return CommandStatus.Disabled;

			switch( Context.Coordinator.WcRootPathState )
			{
				case WcPathState.UpgradeRequired:
					return CommandStatus.Enabled;
				case WcPathState.Versioned:
				case WcPathState.Unversioned:
				case WcPathState.CleanupRequired:
					return CommandStatus.Disabled;
				default:
					// A state not listed here throws instead of falling back to a status.
					throw new Exception( "Unknown wc root path state" );
			}
		}
	}
}
