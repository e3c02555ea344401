/*
 * Keeps the extension's per-user settings as named values under one registry key in
 * HKEY_CURRENT_USER, plus the ssh tunnel value of Subversion's registry configuration. Most public
 * getters and setters map one setting to one value through typed helpers built on ReadObject and
 * WriteObject. Booleans are stored as DWORD 0 or 1, dates as invariant short-date strings, window
 * sizes as semicolon-joined strings, and lists as multi-string values. ReadObject falls back to
 * the caller's default when the key or value is missing or has another type.
 */
using System;
using System.Globalization;

using Microsoft.Win32;
using PriveLix.Utils;
using PriveLix.UI;
using PriveLix.VS.Interface;

namespace PriveLix.Core {
    public class OptionsAccessor : IOptionsAccessor {

		/// <summary>
		/// Path under HKEY_CURRENT_USER for every per-instance value; it is set once by a
		/// constructor.
		/// </summary>
		private readonly string registryKey;

		/// <summary>
		/// The name is built by concatenation and reads "LastEvaluationReminderDate5".
		/// </summary>
		private static readonly string LastEvaluationReminderDateKeyName = "LastEvaluationReminderDate" + 5;

		/// <summary>
		/// These arrays are what the ignore getters return when no list is stored; ReadObject hands
		/// back the same static instance each time.
		/// </summary>
		public static readonly string[] DefaultProjectIgnores = { "[Bb]in", "obj", "[Dd]ebug", "[Rr]elease", "*.user", "*.aps", "*.eto", "ClientBin", "GeneratedArtifacts", "_Pvt_Extensions" };
		public static readonly string[] DefaultSolutionDirectoryIgnores = { "*.suo", "*.ncb", "*.sdf", "*.opensdf", "ipch", "*.user", "_ReSharper.*", ".vs" };

		private const string StatusIconsStyleKeyName = "StatusIconsStyle";
        private const string PendingChangesDoubleClickActionKeyName = "PendingChangesDoubleClickAction";

		private const string NewProjectIgnoresKeyName = "NewProjectIgnores";
        private const string SolutionDirIgnoresKeyName = "SolutionDirectoryIgnores";

		private const string NewReposBaseDirKeyName = "NewRepositoryBaseDirectory";
        private const string ExistingReposBaseDirKeyName = "ExistingRepositoryBaseDirectory";
        private const string CreateNewReposOptionKeyName = "CreateNewRepository";
        private const string DisableQuickDiffOptionKeyName = "DisableQuickDiff";
        private const string DisableQuickDiffOverviewMarginOptionKeyName = "DisableQuickDiffOverviewMargin";
        private const string DisableNtfsReplicatorKeyName = "DisableNtfsReplicator";
		private const string ProjectsCheckoutDirKeyName = "ProjectsCheckoutDirectory";
        private const string DisableLicenseExpiringWarningKeyName = "DisableLicenseExpiringWarning";
        private const string LicenseExpiringWarningMinDateKeyName = "LicenseExpiringWarningMinDate";
        private const string AlwaysShowCommandLogKeyName = "AlwaysShowCommandLog";
        private const string StartSwitchImmediatelyKeyName = "StartSwitchImmediately";
        private const string SuppressConflictFileNotificationKeyName = "SuppressConflictFileNotification";
		private const string ShowUnversionedFilesInPendingChangesKeyName = "ShowUnversionedFilesInPendingChanges";
		private const string DisableInternalDiffKeyName = "DisableInternalDiff";
		private const string DisableInternalMergeKeyName = "DisableInternalMerge";
		private const string DisableScrollToFirstChangeKeyName = "DisableScrollToFirstChange";
		private const string DisableInternalUpdateKeyName = "DisableInternalUpdate";
		private const string RatingPromptDeclinedAtKeyName = "RatingPromptDeclinedAt";
		private const string RatingPromptPostponedAtKeyName = "RatingPromptPostponedAt";
		private const string LicenseNotificationStateKeyName = "LicenseNotificationState";
		private const string TopLevelMenuEnabledKeyName = "TopLevelMenuEnabled";
		private const string SwitchWindowPlacementKeyName = "SwitchWindowPlacement";
		private const string QuickCommitWindowPlacementKeyName = "QuickCommitWindowPlacement";
		private const string QuickCommitSideBySideKeyName = "QuickCommitSideBySide";

		/// <summary>
		/// These defaults are returned when the registry has no value for the icon style, the
		/// double-click action or the new repository base directory.
		/// </summary>
		private const StatusIconsStyle DefaultIconsStyle = StatusIconsStyle.TrafficLights;
        private const PendingChangesDoubleClickAction DefaultPendingChangesDoubleClickAction = PendingChangesDoubleClickAction.ShowChanges;
        private const string DefaultNewReposBaseDir = @"C:\Repositories";

		public OptionsAccessor() {

			this.registryKey =
				@"Software\PriveLix\PriveLix";

		}

		/// <summary>
		/// Points the accessor at another key path under HKEY_CURRENT_USER; all per-instance reads
		/// and writes go there.
		/// </summary>
		public OptionsAccessor(string registryKey) {

			this.registryKey = registryKey;

		}

		/// <summary>
		/// Returns the stored value cast to T, or defaultValue when the key or the value is absent.
		/// A value of another registry type, such as a string where an int is expected, makes the
		/// cast throw, and the empty catch turns that into defaultValue too.
		/// </summary>
		private static T ReadObject<T>(string keyPath, string keyName, T defaultValue) {
			try {
				using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyPath))
					if (key != null)
						return (T)key.GetValue(keyName, defaultValue);
			}
			catch { }

			return defaultValue;
		}

		/// <summary>
		/// Creates the key path if needed. Failures are logged and reported as false instead of
		/// being thrown.
		/// </summary>
		private static bool WriteObject(string keyPath, string keyName, object val) {
			try {
				using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(keyPath)) {
					key.SetValue(keyName, val);
				}
			}
			catch (Exception ex) {
				Log.ReportException(ex);
                return false;
			}

            return true;
        }

        private string[] ReadStringArray(string keyName, string[] defaultValue) {
			return ReadObject(this.registryKey, keyName, defaultValue);
        }

        /// <summary>
        /// Static overloads take an explicit key path, which the ssh setting uses; the instance
        /// overloads take a name under registryKey.
        /// </summary>
        private static string ReadString(string keyPath, string keyName, string defaultValue) {
			return ReadObject(keyPath, keyName, defaultValue);
        }

        private string ReadString(string keyName, string defaultValue) {
            return ReadString(this.registryKey, keyName, defaultValue);
        }

        private static bool WriteString(string keyPath, string keyName, string val) {
			return WriteObject(keyPath, keyName, val);
        }

        private bool WriteString(string keyName, string val) {
            return WriteString(this.registryKey, keyName, val);
        }

        /// <summary>
        /// Integers are read as DWORD values, so a string stored under the same name reads as the
        /// default.
        /// </summary>
        private int ReadInt(string keyName, int defaultValue) {
            return ReadObject(this.registryKey, keyName, defaultValue);
        }

        private bool WriteInt(string keyName, int val) {
			return WriteObject(this.registryKey, keyName, val);
        }

        /// <summary>
        /// Reads a flag from a "PriveLix" subkey of the supplied Visual Studio key, not from
        /// registryKey. Only a DWORD other than 0 counts as true; a missing subkey, a missing value
        /// or a value of another type gives false.
        /// </summary>
        public static bool GetRuntimeOptionBool(RegistryKey visualStudioRegistryKey, string optionName) {

            using (var key = visualStudioRegistryKey.OpenSubKey("PriveLix")) {
                if (key == null)
                    return false;

                var obj = key.GetValue(optionName, 0);
                return ((obj is int) && ((int)obj != 0));

            }
        }

        private bool ReadBool(string keyName, bool defaultValue) {
            // A default of true is passed down as 1, and any stored nonzero DWORD reads as true;
            // for example, 2 gives true and 0 gives false.
            return (ReadInt(keyName, (defaultValue ? 1 : 0)) != 0);
        }

        private bool WriteBool(string keyName, bool val) {
            return WriteInt(keyName, val ? 1 : 0);
        }

        private DateTime ReadDate(string valueName, DateTime defaultValue) {
            // An empty or missing value yields the default; any other text is parsed with the
            // invariant culture.
            string val = ReadString(valueName, string.Empty);
            if (val.Length == 0)
                return defaultValue;

            DateTime date = DateTime.Parse(val, CultureInfo.InvariantCulture);
            return date;
        }

        private void WriteDate(string valueName, DateTime val) {
            // The invariant "d" pattern writes month/day/year with no time part, so the time of
            // day is lost on a round trip.
            string date = val.ToString("d", CultureInfo.InvariantCulture);
            WriteString(valueName, date);
        }

        // A window's size as "width;height;maximized".
        private WindowPlacement ReadWindowPlacement(string valueName, WindowPlacement defaultValue) {
            // A missing value splits into a single empty part and so yields the default. For
            // example, "640;480;1" gives width 640, height 480 and maximized true, and any last
            // part other than "1" means not maximized.
            string[] parts = ReadString(valueName, string.Empty).Split(';');
            if (parts.Length != 3)
                return defaultValue;

            return new WindowPlacement(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture), parts[2] == "1");
        }

        private void WriteWindowPlacement(string valueName, WindowPlacement val) {
            // Numbers are written with the invariant culture so that the "." decimal separator
            // round-trips through the double.Parse calls in ReadWindowPlacement.
            WriteString(valueName, string.Format(CultureInfo.InvariantCulture, "{0};{1};{2}", val.Width, val.Height, val.IsMaximized ? 1 : 0));
        }

        public bool IsNtfsReplicatorEnabled() {
            // Disable... values are inverted on read and on write, so an absent value leaves the
            // feature on and the registry only needs a value once the user turns it off.
            return !ReadBool(DisableNtfsReplicatorKeyName, false);
        }

        public bool IsQuickDiffEnabled() {
            return !ReadBool(DisableQuickDiffOptionKeyName, false);
        }

        public bool SetQuickDiffEnabled(bool enabled) {
            return WriteBool(DisableQuickDiffOptionKeyName, !enabled);
        }

        public bool IsQuickDiffOverviewMarginEnabled() {
            return !ReadBool(DisableQuickDiffOverviewMarginOptionKeyName, false);
        }

        public bool GetAlwaysShowCommandLogFlag() {
            return ReadBool(AlwaysShowCommandLogKeyName, false);
        }

        public void SetAlwaysShowCommandLogFlag(bool show) {
            WriteBool(AlwaysShowCommandLogKeyName, show);
        }

        public bool GetStartSwitchImmediatelyFlag() {
            return ReadBool(StartSwitchImmediatelyKeyName, false);
        }

        public bool GetSuppressConflictFileNotificationFlag() {
            return ReadBool(SuppressConflictFileNotificationKeyName, false);
        }

        public void SetSuppressConflictFileNotificationFlag(bool show) {
            WriteBool(SuppressConflictFileNotificationKeyName, show);
        }

        public void SetStatusIconsStyle(StatusIconsStyle iconsStyle) {
			// Unlike the helper-based setters, this one writes the enum directly as its int value
			// and lets registry errors reach the caller.
			using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(this.registryKey))
            key.SetValue(StatusIconsStyleKeyName, (int)iconsStyle);
        }

        public StatusIconsStyle GetStatusIconsStyle() {
            // The stored DWORD is unboxed straight into the enum, and a missing value returns
            // DefaultIconsStyle.
            return ReadObject(this.registryKey, StatusIconsStyleKeyName, DefaultIconsStyle);
        }

		public void SetPendingChangesDoubleClickAction(PendingChangesDoubleClickAction action) {
			using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(registryKey))
			key.SetValue(PendingChangesDoubleClickActionKeyName, (int)action);
		}

		public PendingChangesDoubleClickAction GetPendingChangesDoubleClickAction() {
			return ReadObject(registryKey, PendingChangesDoubleClickActionKeyName, DefaultPendingChangesDoubleClickAction);
		}

		public void SetNewProjectIgnores(string[] ignores) {
			// A string array is stored as a multi-string value, which ReadStringArray reads back
			// as string[].
			using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(this.registryKey))
            key.SetValue(NewProjectIgnoresKeyName, ignores);
        }

        public string[] GetNewProjectIgnores() {
			return ReadStringArray(NewProjectIgnoresKeyName, DefaultProjectIgnores);
        }

        public string[] GetSolutionDirectoryIgnores() {
			return ReadStringArray(SolutionDirIgnoresKeyName, DefaultSolutionDirectoryIgnores);
		}

		public string GetNewReposBaseDir() {
            return ReadString(NewReposBaseDirKeyName, OptionsAccessor.DefaultNewReposBaseDir);
        }

        public bool SetNewReposBaseDir(string reposBaseDir) {
            return WriteString(NewReposBaseDirKeyName, reposBaseDir);
        }

        public string GetExistingReposBaseDir() {
            return ReadString(ExistingReposBaseDirKeyName, String.Empty);
        }

        public bool SetExistingReposBaseDir(string reposBaseDir) {
            return WriteString(ExistingReposBaseDirKeyName, reposBaseDir);
        }

		public string GetProjectsCheckoutDir() {
			return this.ReadString(ProjectsCheckoutDirKeyName, "");
		}

		public bool SetProjectsCheckoutDir(string dirName) {
			return this.WriteString(ProjectsCheckoutDirKeyName, dirName);
		}

		public bool GetCreateNewRepoOption() {
            // This is one of the few flags whose default is true, so without a stored value a new
            // repository is created.
            return ReadBool(CreateNewReposOptionKeyName, true);
        }

        public bool SetCreateNewRepoOption(bool create) {
            return WriteBool(CreateNewReposOptionKeyName, create);
        }

        public bool IsLicenseExpiringWarningEnabled() {
            return !ReadBool(DisableLicenseExpiringWarningKeyName, false);
        }

        public void SetLicenseExpiringWarningEnabled(bool enabled) {
            WriteBool(DisableLicenseExpiringWarningKeyName, !enabled);
        }

        public DateTime GetLicenseExpiringWarningMinDate() {
            return ReadDate(LicenseExpiringWarningMinDateKeyName, DateTime.MinValue);
        }

        public void SetLicenseExpiringWarningMinDate(DateTime date) {
            WriteDate(LicenseExpiringWarningMinDateKeyName, date);
        }

        public DateTime GetLastEvaluationReminderDate() {
            return ReadDate(LastEvaluationReminderDateKeyName, DateTime.MinValue);
        }

        public void SetLastEvaluationReminderDate(DateTime date) {
            WriteDate(LastEvaluationReminderDateKeyName, date);
        }

        public string GetSshClient() {

            // Subversion reads its configuration from this key as well, and the ssh value under
            // tunnels names the program it runs for svn+ssh URLs. Forward slashes stored there are
            // shown with backslashes.
            const string subKeyPath = @"Software\Tigris.org\Subversion\Config\tunnels";
            const string valueName = "ssh";

            string val = ReadString(subKeyPath, valueName, string.Empty);
            return val.Replace('/', '\\');
        }

        public void SetSshClient(string path) {

            // The path is stored with forward slashes and trimmed. An empty result deletes the
            // value instead of writing an empty string.
            path = path.Replace('\\', '/').Trim();

            const string subKeyPath = @"Software\Tigris.org\Subversion\Config\tunnels";
            const string valueName = "ssh";

            if (path.Length > 0) {
                WriteString(subKeyPath, valueName, path);
                return;
            }

            // This branch bypasses WriteObject, so registry errors here reach the caller, and
            // DeleteValue with false treats an already absent value as no error.
            RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(subKeyPath);
            key.DeleteValue(valueName, false);
            key.Close();

        }

        public bool GetShowUnversionedFilesInPendingChanges() {
            return ReadBool(ShowUnversionedFilesInPendingChangesKeyName, false);
        }

        public void SetShowUnversionedFilesInPendingChanges(bool enabled) {
            WriteBool(ShowUnversionedFilesInPendingChangesKeyName, enabled);
        }

		public bool IsInternalDiffEnabled() {

			return !ReadBool(DisableInternalDiffKeyName, false);

		}

		public void SetInternalDiffEnabled(bool enabled) {

			WriteBool(DisableInternalDiffKeyName, !enabled);

		}

		public bool IsInternalMergeEnabled() {

			return !ReadBool(DisableInternalMergeKeyName, false);

		}

		public void SetInternalMergeEnabled(bool enabled) {

			WriteBool(DisableInternalMergeKeyName, !enabled);

		}

		public bool ScrollToFirstChange() {

			return !ReadBool(DisableScrollToFirstChangeKeyName, false);

		}

		public void SetScrollToFirstChange(bool enabled) {

			WriteBool(DisableScrollToFirstChangeKeyName, !enabled);

		}

		public bool IsInternalUpdateEnabled() {

			return !ReadBool(DisableInternalUpdateKeyName, false);

		}

		public void SetInternalUpdateEnabled(bool enabled) {

			WriteBool(DisableInternalUpdateKeyName, !enabled);

		}

		public bool GetTopLevelMenuEnabled() {

			return ReadBool(TopLevelMenuEnabledKeyName, false);

		}

		public void SetTopLevelMenuEnabled(bool enabled) {

			WriteBool(TopLevelMenuEnabledKeyName, enabled);

		}

		public event Action RatingPromptDeclinedAtChanged;
		public event Action RatingPromptPostponedAtChanged;

		public DateTime? GetRatingPromptDeclinedAt() {
			return ReadOptionalDate(RatingPromptDeclinedAtKeyName);
		}

		public DateTime? GetRatingPromptPostponedAt() {
			return ReadOptionalDate(RatingPromptPostponedAtKeyName);
		}

		/// <summary>
		/// The write finishes before returning, so the returned task is already completed, and the
		/// change event fires after the write.
		/// </summary>
		public System.Threading.Tasks.Task SetRatingPromptDeclinedAtAsync(DateTime time) {
			WriteDate(RatingPromptDeclinedAtKeyName, time);
			RatingPromptDeclinedAtChanged?.Invoke();
			return System.Threading.Tasks.Task.CompletedTask;
		}

		public System.Threading.Tasks.Task SetRatingPromptPostponedAtAsync(DateTime time) {
			WriteDate(RatingPromptPostponedAtKeyName, time);
			RatingPromptPostponedAtChanged?.Invoke();
			return System.Threading.Tasks.Task.CompletedTask;
		}

		/// <summary>
		/// Maps the MinValue default for a missing value to null; a stored value that parses to
		/// MinValue reads as null too.
		/// </summary>
		private DateTime? ReadOptionalDate(string valueName) {
			DateTime date = ReadDate(valueName, DateTime.MinValue);
			return date == DateTime.MinValue ? (DateTime?)null : date;
		}

		/// <summary>
		/// True when the user closed the licence info bar of this kind for this licence.
		/// </summary>
		public bool CheckLicenseNotificationState(LicenseNotificationKind kind, Licensing.License license) {
			// Only one state string is kept, so dismissing a bar of another kind or for another
			// licence replaces the earlier record.
			return ReadString(LicenseNotificationStateKeyName, string.Empty) == LicenseNotificationState(kind, license);
		}

		public void SetLicenseNotificationState(LicenseNotificationKind kind, Licensing.License license) {
			WriteString(LicenseNotificationStateKeyName, LicenseNotificationState(kind, license));
		}

		/// <summary>
		/// Builds "kind|type|key|ticks" from the licence, or just the kind name when there is none.
		/// A different key, type or end time therefore no longer matches the stored string.
		/// </summary>
		private static string LicenseNotificationState(LicenseNotificationKind kind, Licensing.License license) {
			if (license == null)
				return kind.ToString();
			return string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}|{3}", kind, license.Type, license.Key, license.EndTime.Ticks);
		}

		// The Switch dialog keeps only its width (0: the width it is made with).
		public WindowPlacement GetSwitchWindowPlacement() {
			return ReadWindowPlacement(SwitchWindowPlacementKeyName, new WindowPlacement(0.0, 0.0, false));
		}

		public void SetSwitchWindowPlacement(WindowPlacement placement) {
			WriteWindowPlacement(SwitchWindowPlacementKeyName, placement);
		}

		// The Quick Commit panel opens at 800 x 600 (QuickCommitView.xaml) until it is resized.
		public WindowPlacement GetQuickCommitWindowPlacement() {
			// Zero-size and missing values are not special here; only a value that does not split
			// into three parts falls back to 800 x 600.
			return ReadWindowPlacement(QuickCommitWindowPlacementKeyName, new WindowPlacement(800.0, 600.0, false));
		}

		public void SetQuickCommitWindowPlacement(WindowPlacement placement) {
			WriteWindowPlacement(QuickCommitWindowPlacementKeyName, placement);
		}

		public bool IsQuickCommitSideBySideMode() {
			return ReadBool(QuickCommitSideBySideKeyName, false);
		}

		public void SetQuickCommitSideBySideMode(bool sideBySide) {
			WriteBool(QuickCommitSideBySideKeyName, sideBySide);
		}

		
	}

}
