using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using PriveLix.Core;
using VsHost;
using Xunit;

namespace PriveLix.Tests
{
    // The licence info bar of the VS main window (LicenseNotificationController, built and not created by the wired
    // Coordinator), over the Protector as Coordinator.InitializeProtector builds it with no licence stored: the
    // evaluation runs from the install date (the last write time of PriveLix.Core.dll, set here and put back
    // afterwards), and the bar the user closes is remembered in the options (OptionsAccessor). The main window's info
    // bars are those of the Visual Studio stand-in.
    public class InfoBarTests : IDisposable
    {
        const string StateValue = "LicenseNotificationState";

        readonly DateTime builtUtc = File.GetLastWriteTimeUtc(LicenceGate.CoreAssembly);
        readonly Form mainWindow = new Form();
        readonly VisualStudioHost vs;

        public InfoBarTests()
        {
            vs = new VisualStudioHost(mainWindow);
            LicenceGate.RemoveStoredLicenses(Registry.CurrentUser);
            RemoveNotificationState();
        }

        public void Dispose()
        {
            File.SetLastWriteTimeUtc(LicenceGate.CoreAssembly, builtUtc);
            RemoveNotificationState();
            mainWindow.Dispose();
        }

        static void RemoveNotificationState()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(LicenceGate.LicenseKeyPath, true))
                key?.DeleteValue(StateValue, false);
        }

        static void InstalledDaysAgo(int days)
        {
            File.SetLastWriteTimeUtc(LicenceGate.CoreAssembly, DateTime.UtcNow.Date.AddDays(-days).AddHours(12));
        }

        LicenseNotificationController Controller()
        {
            return new LicenseNotificationController(LicenceGate.CreateProtector(), vs.UIFactory, vs, new OptionsAccessor(), TimeProvider.System);
        }

        [Fact]
        public void ExpiredEvaluationShowsTheExpiredBarUntilTheUserClosesIt()
        {
            InstalledDaysAgo(31);
            using (Controller())
            {
                HostInfoBar bar = Assert.Single(vs.MainWindowInfoBars.InfoBars);
                Assert.Equal("PriveLix is disabled because your license has expired.", bar.Text);
                bar.Close();
            }

            using (Controller())
                Assert.Empty(vs.MainWindowInfoBars.InfoBars);
        }

        // The evaluation ends 30 days after the install date; in its last week the bar counts the whole days left.
        [Theory]
        [InlineData(25, "PriveLix evaluation license expires in 4 days.")]
        [InlineData(29, "PriveLix evaluation license expires today.")]
        public void EvaluationInItsLastWeekShowsTheDaysLeft(int installedDaysAgo, string text)
        {
            InstalledDaysAgo(installedDaysAgo);
            using (Controller())
                Assert.Equal(text, Assert.Single(vs.MainWindowInfoBars.InfoBars).Text);
        }

        [Fact]
        public void EvaluationWithMoreThanAWeekLeftShowsNoBar()
        {
            InstalledDaysAgo(5);
            using (Controller())
                Assert.Empty(vs.MainWindowInfoBars.InfoBars);
        }
    }
}
