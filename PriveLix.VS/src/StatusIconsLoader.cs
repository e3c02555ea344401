/*
 * Loads icon files from an Icons folder one level above the directory of the executing assembly.
 * The status bar and Solution Explorer sets each return three icons in a fixed order: normal,
 * modified and conflict. Their folder is chosen by contrast mode and, for Solution Explorer, also
 * by theme. The lock and info icons are single files.
 */
using System.Drawing;
using System.IO;
using System.Reflection;

namespace PriveLix.VS
{
    public static class StatusIconsLoader
    {
        public static Icon[] GetStatusbarIcons(bool highContrast)
        {
            return GetIcons(StatusBarIconsPrefix, highContrast, false);
        }

        public static Icon[] GetSolutionExplorerIcons(bool highContrast, bool darkTheme)
        {
            return GetIcons(SolutionExplorerIconsPrefix, highContrast, darkTheme);
        }
        

        public static Icon GetIsLockedIcon()
        {
            return GetIcon(IsLockedIconPath);
        }

        public static Icon GetNeedsLockIcon()
        {
            return GetIcon(NeedsLockIconPath);
        }

        public static Icon GetInfoIcon()
        {
            return GetIcon(InfoIconPath);
        }

        private static Icon[] GetIcons(string prefix, bool highContrast, bool darkTheme)
        {
            // For Solution Explorer with a dark theme and no high contrast, the folder becomes
            // ..\Icons\SolutionExplorer\32bit\DarkTrafficLights\; status bar icons always use the
            // non-dark folders.
            prefix += "32bit\\";
            
            var firstSubFolder = darkTheme ? "Dark" : "";
            var secondSubFolder = highContrast ? "HighContrast\\" : "TrafficLights\\";
            prefix += firstSubFolder + secondSubFolder;

            return GetStatusIconsFromResource(prefix);
        }

        private static Icon GetIcon(string name)
        {
            string binPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string iconFilePath = Path.Combine(binPath, name);

            // The path is relative to the assembly folder, and the Icon constructor throws when
            // the file cannot be read; the caller owns the returned icon and should dispose it.
            return new Icon(iconFilePath);
        }

        private static Icon[] GetStatusIconsFromResource(string prefix)
        {
            Icon[] statusIcons = new Icon[3];
            statusIcons[0] = GetIcon(prefix + "StatusNormal.ico");
            statusIcons[1] = GetIcon(prefix + "StatusModified.ico");
            statusIcons[2] = GetIcon(prefix + "StatusConflict.ico");
            return statusIcons;
        }

        private const string IconsFolderPath = @"..\Icons\";
        private const string StatusBarIconsPrefix = @"..\Icons\StatusBar\";
        private const string SolutionExplorerIconsPrefix = @"..\Icons\SolutionExplorer\";
        private const string IsLockedIconPath = @"..\Icons\Lock\IsLocked.ico";
        private const string NeedsLockIconPath = @"..\Icons\Lock\NeedsLock.ico";
        private const string InfoIconPath = @"..\Icons\Evaluation\Info.ico";
    }
}
