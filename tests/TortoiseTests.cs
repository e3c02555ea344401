using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using PriveLix.TSVN;
using Xunit;

namespace PriveLix.Tests
{
    // TortoiseSVNClient with the real registry reader and executor, against the TortoiseProc/TortoiseMerge stand-ins
    // (stubs/), which append the arguments they get to the file named by TORTOISE_STUB_LOG.
    [Collection("TortoiseSVN")]
    public class TortoiseTests : IDisposable
    {
        private readonly string dir;
        private readonly string log;
        private readonly Form mainWindow;
        private readonly TortoiseSVNClient client;

        public TortoiseTests()
        {
            StandIns.Install();
            dir = Path.Combine(Path.GetTempPath(), "PriveLixTortoiseTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "a.cs"), "a");
            File.WriteAllText(Path.Combine(dir, "b.cs"), "b");
            log = Path.Combine(dir, "tortoise.log");
            Environment.SetEnvironmentVariable("TORTOISE_STUB_LOG", log);
            mainWindow = new Form();
            client = new TortoiseSVNClient(new TortoiseSVNRegistry(), new ExecutableExecutorFactory(), mainWindow);
        }

        public void Dispose()
        {
            mainWindow.Dispose();
            Directory.Delete(dir, true);
        }

        // The job tests run commands on one path; several paths go in a UTF-16 file, one per line, named by /pathfile.
        [Fact]
        public void SeveralPathsGoInAPathFile()
        {
            string a = Path.Combine(dir, "a.cs"), b = Path.Combine(dir, "b.cs");
            string tail = " " + Hwnd();

            string line = Run(client.CommitSync(new[] { a, b }));
            string prefix = "TortoiseProc.exe /command:commit /pathfile:";
            Assert.StartsWith(prefix, line);
            Assert.EndsWith(tail, line);
            string pathFile = line.Substring(prefix.Length, line.Length - prefix.Length - tail.Length);
            Assert.Equal(a + "\n" + b + "\n", File.ReadAllText(pathFile, Encoding.Unicode));
            File.Delete(pathFile);
        }

        [Fact]
        public void MissingProcPathMeansCorruptedInstallation()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(StandIns.TortoiseKey))
                key.DeleteValue("ProcPath");
            try
            {
                Assert.Throws<CorruptedTortoiseSvnException>(() => client.LogSync(Path.Combine(dir, "a.cs")));
            }
            finally
            {
                StandIns.Install();
            }
        }

        private string Hwnd()
        {
            return "/hwnd:" + mainWindow.Handle.ToInt64();
        }

        // Starts the executor, waits for its finished notification (delivered through the message loop) and
        // returns the line the stand-in logged.
        private string Run(ITortoiseExecutor executor)
        {
            File.Delete(log);
            bool finished = false;
            executor.Start(() => finished = true);
            Stopwatch watch = Stopwatch.StartNew();
            while (!finished && watch.Elapsed < TimeSpan.FromSeconds(60))
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(finished, "TortoiseSVN stand-in did not finish");
            return File.ReadAllLines(log).Single();
        }
    }

    // What TortoiseSVN's installer leaves on a machine, pointing at the stand-ins: HKLM SOFTWARE\TortoiseSVN
    // ProcPath/TMergePath, and the 64-bit product's Windows Installer registration with the stand-in's file version.
    internal static class StandIns
    {
        public const string TortoiseKey = @"SOFTWARE\TortoiseSVN";

        // Packed forms (as Windows Installer keys them) of TortoiseSVN's 64-bit upgrade code
        // {6113DD64-FD87-491a-9D05-0D1749DF7E18} and of the stand-in's product code {5E1D7A40-3C2B-4F6E-9A8D-7B6C5D4E3F21}.
        private const string UpgradeCodeKey = @"SOFTWARE\Classes\Installer\UpgradeCodes\46DD311678DFA194D950D07194FDE781";
        private const string PackedProductCode = "04A7D1E5B2C3E6F4A9D8B7C6D5E4F312";
        private const string ProductKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\" + PackedProductCode + @"\InstallProperties";

        private static readonly string BinDir = Path.GetDirectoryName(typeof(StandIns).Assembly.Location);

        public static string ProcPath => Path.Combine(BinDir, "TortoiseProc.exe");

        public static string MergePath => Path.Combine(BinDir, "TortoiseMerge.exe");

        public static void Install()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(TortoiseKey))
            {
                key.SetValue("ProcPath", ProcPath);
                key.SetValue("TMergePath", MergePath);
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UpgradeCodeKey))
                key.SetValue(PackedProductCode, "");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ProductKey))
                key.SetValue("DisplayVersion", FileVersionInfo.GetVersionInfo(ProcPath).FileVersion);
        }
    }
}
