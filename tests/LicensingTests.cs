/*
 * Tests the licence gate end to end and the Protector on its own. LicenceGateTests hands each fact
 * to a LicenceGate, which inherits JobTests' working copy, VS session and dialog helpers. Two
 * pieces of state are shared and always put back: the last write time of the Core assembly, which
 * stands for the install date, and the values named License* under the licence key in the
 * registry. Each test sets the install date before it opens a session or builds a Protector, then
 * reads the outcome through dialogs, output text, path status or License and LicenseVerificator.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using PriveLix.Core;
using PriveLix.Core.Licensing;
using PriveLix.UI;
using PriveLix.VS.Interface;
using PriveLix.VS.UI;
using Xunit;

namespace PriveLix.Tests
{
    // The licence check as the Coordinator builds it, with no licence stored: the evaluation runs from the
    // install date (the last write time of PriveLix.Core.dll, set here and put back afterwards), the gate in
    // Coordinator.OnCommandExec and SubsystemsCoordinator follows it, and a made-up key is refused everywhere.
    // Not derived from JobTests, so that its own tests do not run again here.
    [Collection("TortoiseSVN")]
    public class LicenceGateTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each fact gets a new LicenceGate and with
        /// it a new working copy.
        /// </summary>
        readonly LicenceGate gate = new LicenceGate();

        /// <summary>
        /// The cast reaches LicenceGate's explicit Dispose, which restores the write time and then
        /// runs the JobTests cleanup.
        /// </summary>
        public void Dispose() { ((IDisposable)gate).Dispose(); }

        [Fact] public void EvaluationFromTheInstallDateLetsLicensedCommandsRun() { gate.EvaluationFromTheInstallDateLetsLicensedCommandsRun(); }
        [Fact] public void ExpiredEvaluationBlocksLicensedCommandsButNotAboutAndRegistration() { gate.ExpiredEvaluationBlocksLicensedCommandsButNotAboutAndRegistration(); }
        [Fact] public void LicenceScreenRefusesAMadeUpKey() { gate.LicenceScreenRefusesAMadeUpKey(); }
    }

    class LicenceGate : JobTests, IDisposable
    {
        /// <summary>
        /// Used under both HKCU and HKLM, and by InfoBarTests for the notification state value.
        /// </summary>
        internal const string LicenseKeyPath = @"Software\PriveLix\PriveLix";

        internal static readonly string CoreAssembly = typeof(Protector).Assembly.Location;

        private readonly DateTime builtUtc;

        /// <summary>
        /// The JobTests constructor runs first and builds the working copy. The write time is saved
        /// here, before any test moves it.
        /// </summary>
        public LicenceGate()
        {
            builtUtc = File.GetLastWriteTimeUtc(CoreAssembly);
            RemoveStoredLicenses(Registry.CurrentUser);
            // Writing to HKLM may be refused without admin rights; RemoveStoredLicenses ignores
            // that refusal.
            RemoveStoredLicenses(Registry.LocalMachine);
        }

        void IDisposable.Dispose()
        {
            File.SetLastWriteTimeUtc(CoreAssembly, builtUtc);
            Dispose();
        }

        public void EvaluationFromTheInstallDateLetsLicensedCommandsRun()
        {
            // Five days after install lies well inside the 30-day evaluation.
            File.SetLastWriteTimeUtc(CoreAssembly, DateTime.UtcNow.AddDays(-5));
            InVs((vs, output) =>
            {
                Assert.DoesNotContain("All functions of PriveLix are disabled", output.Text.ToString());
                // A known status for Foo.cs shows that the subsystems started.
                Until(() => vs.GetPathStatus(Foo) != PathStatus.None, "the status of Foo.cs");

                bool licenseDialogShown = false;
                // If the licence dialog opened, its handler would set the flag. The flag is read
                // only after TortoiseProc has logged, so the command had time to reach the gate.
                WhenShown<LicenseInformationDialog>(d => { licenseDialogShown = true; d.Close(); });
                vs.Exec(Commands.MainMenuShowHistory, null);
                Until(() => Tortoise().Any(l => l.Contains("/command:log")), "TortoiseProc log");
                Assert.False(licenseDialogShown);
            });
        }

        public void ExpiredEvaluationBlocksLicensedCommandsButNotAboutAndRegistration()
        {
            // Thirty-one days is one day past the end of the evaluation.
            File.SetLastWriteTimeUtc(CoreAssembly, DateTime.UtcNow.AddDays(-31));
            InVs((vs, output) =>
            {
                Assert.Contains("All functions of PriveLix are disabled because your evaluation period is expired.", output.Text.ToString());
                // Checked at once and without waiting, because with an expired licence the status
                // stays None.
                Assert.Equal(PathStatus.None, vs.GetPathStatus(Foo));

                int licenseDialogs = 0;
                WhenShown<LicenseInformationDialog>(d => { licenseDialogs++; d.Close(); });
                vs.Exec(Commands.MainMenuShowHistory, null);
                // Asserted straight after Exec: the dialog closes from inside its own loop, so
                // Exec returns only once the handler has run.
                Assert.Equal(1, licenseDialogs);
                Assert.Empty(Tortoise());

                string aboutText = null;
                WhenShown<AboutDialog>(d => { aboutText = Find<TextBox>(d, "tbLicenseInfo").Text; d.Close(); });
                vs.Exec(Commands.AboutPriveLix, null);
                Assert.Contains("Expired", aboutText);

                // A new WhenShown is needed because the earlier timer disposes itself after its
                // first match.
                WhenShown<LicenseInformationDialog>(d => { licenseDialogs++; d.Close(); });
                vs.Exec(Commands.Registration, null);
                Assert.Equal(2, licenseDialogs);
            });
        }

        public void LicenceScreenRefusesAMadeUpKey()
        {
            File.SetLastWriteTimeUtc(CoreAssembly, DateTime.UtcNow.AddDays(-31));
            string key = MadeUpKey();
            bool? okEnabled = null, stayedOpen = null;
            string checkResult = null, dialogStatus = null, screenStatus = null;
            InVs((vs, output) =>
            {
                // Every value is captured into locals and asserted after Exec, since an assertion
                // failing inside a dialog handler would be lost. The inner WhenShown runs inside
                // the EnterLicenseDialog loop, which btnEnterLicense opens.
                WhenShown<LicenseInformationDialog>(d =>
                {
                    dialogStatus = VisibleLine(Find<TabbedRichTextBox>(d, "tbLicenseInformation"), "Status:");
                    WhenShown<EnterLicenseDialog>(e =>
                    {
                        screenStatus = VisibleLine(Find<TextBox>(e, "tbLicenseInfo"), "Status:");
                        e.Key = key;
                        okEnabled = e.OKEnabled;
                        checkResult = Find<LinkLabel>(e, "lbCheckResult").Text;
                        // OK pressed anyway: the Protector refuses the key and the screen stays open.
                        e.DialogResult = DialogResult.OK;
                        // BeginInvoke queues the visibility check to run after the OK result has
                        // been handled, then closes the screen with Cancel.
                        e.BeginInvoke((MethodInvoker)(() => { stayedOpen = e.Visible; e.DialogResult = DialogResult.Cancel; }));
                    });
                    Find<Button>(d, "btnEnterLicense").PerformClick();
                    d.Close();
                });
                vs.Exec(Commands.Registration, null);

                // The end date is the install day plus 30. For example, an install 31 days ago
                // gives a date of yesterday. The dialog separates label and value with a tab, the
                // screen with a space.
                string expired = "Expired on " + DateTime.UtcNow.AddDays(-31).Date.AddDays(30).ToShortDateString();
                Assert.Equal("Status:\t" + expired, dialogStatus);
                Assert.Equal("Status: " + expired, screenStatus);
                Assert.False(okEnabled);
                Assert.Equal("The license key is not valid.", checkResult);
                Assert.True(stayedOpen);
                Assert.Null(StoredLicense());
                Assert.Empty(Tortoise());
            });
        }

        // The line of the box that starts with label when the whole line lies within the box's height; otherwise what
        // keeps it from being read (asserted by the caller, as a failed assertion here would be lost in the dialog's loop).
        static string VisibleLine(TextBoxBase box, string label)
        {
            // FindIndex returns -1 when no line starts with the label.
            int line = Array.FindIndex(box.Lines, l => l.StartsWith(label, StringComparison.Ordinal));
            if (line < 0)
                return "no " + label + " line in: " + box.Text;
            // The line's bottom is the Y of its first character plus the font height. For example,
            // Y 120 with a font 15 high gives 135; in a box 130 high, that text is returned in
            // place of the line.
            int bottom = box.GetPositionFromCharIndex(box.GetFirstCharIndexFromLine(line)).Y + box.Font.Height;
            return bottom <= box.ClientSize.Height ? box.Lines[line]
                : String.Format("{0} (ends at {1}, box {2} high)", box.Lines[line], bottom, box.ClientSize.Height);
        }

        // As Coordinator.InitializeProtector builds it.
        internal static Protector CreateProtector()
        {
            RSAParameters publicKey = RSAParametersLoader.LoadFromResource(typeof(Protector).Assembly, "public.key");
            return new Protector(
                new RegistryLicenseStorer(Registry.CurrentUser, LicenseKeyPath),
                new RegistryLicenseStorer(Registry.LocalMachine, LicenseKeyPath),
                new DecoderSequence(new IDecoder[] { new RSALicenseCodec(publicKey), new XorLicenseCodec() }),
                new NoDomain());
        }

        // A key in the licence key alphabet, long enough to carry a payload and an RSA signature, made of random digits.
        internal static string MadeUpKey()
        {
            // The alphabet holds 32 characters. The key is a fixed leading c followed by 640
            // random ones, 641 in all. Random is not seeded, so each call gives a different key.
            const string digits = "0123456789abcdefghijklmnopqrstuv";
            Random random = new Random();
            StringBuilder key = new StringBuilder("c");
            for (int i = 0; i < 640; i++)
                key.Append(digits[random.Next(digits.Length)]);
            return key.ToString();
        }

        internal static string StoredLicense()
        {
            // Returns the name of the first License* value, or null when there is no key or no
            // such value.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(LicenseKeyPath))
                return key?.GetValueNames().FirstOrDefault(n => n.StartsWith("License"));
        }

        /// <summary>
        /// Deletes only values whose names start with License, so other values under the key, such
        /// as the notification state, survive. A missing key returns early.
        /// </summary>
        internal static void RemoveStoredLicenses(RegistryKey root)
        {
            try
            {
                using (RegistryKey key = root.OpenSubKey(LicenseKeyPath, true))
                {
                    if (key == null)
                        return;
                    foreach (string name in key.GetValueNames().Where(n => n.StartsWith("License")))
                        key.DeleteValue(name);
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// Always reports Unjoined, so domain membership plays no part in the result.
        /// </summary>
        internal sealed class NoDomain : IDomainJoinChecker
        {
            public DomainJoinStatus GetStatus()
            {
                return DomainJoinStatus.Unjoined;
            }
        }
    }

    // The Protector as Coordinator.InitializeProtector builds it, on its own.
    public class ProtectorTests : IDisposable
    {
        private readonly DateTime builtUtc = File.GetLastWriteTimeUtc(LicenceGate.CoreAssembly);

        public ProtectorTests()
        {
            LicenceGate.RemoveStoredLicenses(Registry.CurrentUser);
        }

        public void Dispose()
        {
            File.SetLastWriteTimeUtc(LicenceGate.CoreAssembly, builtUtc);
            LicenceGate.RemoveStoredLicenses(Registry.CurrentUser);
        }

        [Fact]
        public void AKeyStoredInTheRegistryThatDoesNotVerifyLeavesTheEvaluation()
        {
            // The made-up key is stored as License2 on top of an expired evaluation.
            File.SetLastWriteTimeUtc(LicenceGate.CoreAssembly, DateTime.UtcNow.AddDays(-31));
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(LicenceGate.LicenseKeyPath))
                key.SetValue("License2", LicenceGate.MadeUpKey());

            Protector protector = LicenceGate.CreateProtector();
            License license = protector.GetCurrentLicense();
            // The key does not verify, so the evaluation licence still applies, and it is expired.
            Assert.Equal(LicenseType.Evaluation, license.Type);
            Assert.True(LicenseVerificator.IsExpired(license, DateTime.UtcNow));
            Assert.False(protector.IsRegistered());
        }

        [Fact]
        public void EvaluationEndsThirtyDaysAfterTheInstallDate()
        {
            // The install date is a midnight and the write time is noon on that day, so StartTime
            // keeps the date and drops the time.
            DateTime installed = DateTime.UtcNow.Date.AddDays(-29);
            File.SetLastWriteTimeUtc(LicenceGate.CoreAssembly, installed.AddHours(12));
            Protector protector = LicenceGate.CreateProtector();
            License license = protector.GetCurrentLicense();

            Assert.Equal(installed, license.StartTime);
            // A running evaluation counts as registered, unlike the expired one above.
            Assert.True(protector.IsRegistered());
            Assert.True(LicenseVerificator.IsExpiringSoon(license, DateTime.UtcNow));
            // One hour before the 30-day end, zero whole days are left.
            Assert.Equal(0, LicenseVerificator.DaysToExpire(license, installed.AddDays(30).AddHours(-1)));
            // One second past the end and one second before the start both fall outside the valid
            // range.
            Assert.False(LicenseVerificator.IsValid(license, installed.AddDays(30).AddSeconds(1)));
            Assert.False(LicenseVerificator.IsValid(license, installed.AddSeconds(-1)));
        }
    }
}
