/*
 * Builds the user-facing strings for the working-copy upgrade: the confirmation prompt, the
 * output-window lines for start, completion, failure and cancellation, the status-bar summary, the
 * progress title and the reminder. Each method only formats its arguments into fixed text.
 */
using System.Windows.Forms;


namespace PriveLix.Core
{
	internal class UpgradeWcMessages
	{
		public static string UpgradeConfirmation( string wcRoot )
		{
			return string.Format(
				"Upgrading the working copy to the Subversion 1.8 format involves substantial changes " +
				"and cannot be easily undone. Older Subversion clients will be unable to work with " +
				"the upgraded working copy." + "\r\n" + "\r\n" +
				"Do you want to upgrade the working copy '{0}'?", wcRoot );
		}

		public static string OutputWindowHeader( string wcRoot )
		{
			return string.Format( "Upgrade working copy: {0}\r\n", wcRoot );
		}

		public static string OutputWindowUpgradeStarted( string wcRoot )
		{
			return string.Format( "Upgrading working copy '{0}'...", wcRoot );
		}

		public static string OutputWindowUpgradeCompleted( string wcRoot )
		{
			return string.Format( "Upgraded working copy '{0}'.", wcRoot );
		}

		public static string StatusBarUpgradeCompleted( string[] wcRoots )
		{
			// A single root is named; any other count is reported as a number, so two roots give
			// "Upgraded 2 working copies" and an empty array gives a count of 0.
			return wcRoots.Length == 1
				? string.Format( "Upgraded the working copy '{0}'", wcRoots[0] )
				: string.Format( "Upgraded {0} working copies", wcRoots.Length );
		}

		public static string OutputWindowError( string message )
		{
			return string.Format( "Upgrade failed: {0}", message );
		}

		public static string OutputWindowCanceled()
		{
			return "The working copy upgrade has been canceled.";
		}

		public static string PathUpgradedMessage( string wcRoot, string path )
		{
			// The path is shown relative to the working-copy root through
			// NotifyMessageBuilder.GetRelativePath.
			return string.Format( "Path: {0}", NotifyMessageBuilder.GetRelativePath( wcRoot, path ) );
		}

		public static string ProgressTitle()
		{
			return "Upgrading Working Copy";
		}

		public static string ReminderMessage( string wcRoot )
		{
			// The message ends with a line break, so output written after it starts on a new line.
			return string.Format( "Working copy '{0}' has an old format and needs to be upgraded.\r\n" +
				"Use the Upgrade Working Copy main menu command to perform the upgrade to the Subversion 1.8 format.\r\n", wcRoot );
		}

	}
}
