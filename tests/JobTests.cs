using System;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using PriveLix.VS.Interface;
using VsHost;
using Xunit;

// The Coordinator starts and stops the worker pool (MSVN.Initialize/Terminate), and the TortoiseSVN stand-ins log to
// the file a process-wide variable names: the tests of this assembly run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PriveLix.Tests
{
    // One short test per job (shared/notes/jobs.md §4 to §7), run as VS runs the program: the Visual Studio stand-in
    // (stubs/VsHost) creates the Coordinator as the package does and opens a solution in a working copy made here
    // with svnadmin/svn; each test raises the command ids and events VS raises, the worker does the Subversion work,
    // and the TortoiseSVN stand-ins record their command lines.
    [Collection("TortoiseSVN")]
    public class JobTests : IDisposable
    {
        protected readonly string Dir, RepoUrl, Wc, Sln, App, Foo, Bar, Log;

        public JobTests()
        {
            StandIns.Install();
            Dir = Path.Combine(Path.GetTempPath(), "PriveLixJobTests-" + Guid.NewGuid().ToString("N"));
            string seed = Path.Combine(Dir, "seed", "Demo", "App");
            Directory.CreateDirectory(seed);
            File.WriteAllText(Path.Combine(seed, "..", "Demo.sln"),
                "Microsoft Visual Studio Solution File, Format Version 12.00\n" +
                "Project(\"{9A19103F-16F7-4668-BE54-9A1E7A4F7556}\") = \"App\", \"App\\App.csproj\", \"{11111111-2222-3333-4444-555555555555}\"\n" +
                "EndProject\nGlobal\nEndGlobal\n");
            File.WriteAllText(Path.Combine(seed, "App.csproj"), "<Project Sdk=\"Microsoft.NET.Sdk\">\n</Project>\n");
            File.WriteAllText(Path.Combine(seed, "Foo.cs"), "class Foo\n{\n    int a;\n    int b;\n}\n");
            File.WriteAllText(Path.Combine(seed, "Bar.cs"), "class Bar\n{\n}\n");
            Run("svnadmin", "create", Path.Combine(Dir, "repo"));
            RepoUrl = new Uri(Path.Combine(Dir, "repo")).AbsoluteUri;
            WorkerFixture.Svn("import", "-m", "init", Path.Combine(Dir, "seed"), RepoUrl + "/trunk");
            WorkerFixture.Svn("mkdir", "-m", "branches", RepoUrl + "/branches");
            Wc = Path.Combine(Dir, "wc");
            WorkerFixture.Svn("checkout", RepoUrl + "/trunk", Wc);
            Sln = Path.Combine(Wc, "Demo", "Demo.sln");
            App = Path.Combine(Wc, "Demo", "App");
            Foo = Path.Combine(App, "Foo.cs");
            Bar = Path.Combine(App, "Bar.cs");
            Log = Path.Combine(Dir, "tortoise.log");
            Environment.SetEnvironmentVariable("TORTOISE_STUB_LOG", Log);
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Dir, true);
            }
            catch (IOException)
            {
            }
        }

        // §4 #6 Show log of the item selected in Solution Explorer: TortoiseProc log of its path.
        [Fact]
        public void ShowLogOfSelectedItem()
        {
            InVs((vs, output) =>
            {
                vs.Select(Foo);
                vs.Exec(PriveLix.VS.UI.Commands.ItemShowHistory, null);
            });
            Assert.Equal(new[] { "TortoiseProc.exe /command:log /path:" + Foo + " /notempfile" }, Tortoise());
        }

        // A VS session (main window, package, the solution open) on an STA thread, as VS's main thread.
        protected void InVs(Action<VisualStudioHost, OutputPane> body, string solution = "")
        {
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    Program.Session(solution == "" ? Sln : solution, body);
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        // Pumps the window messages until the condition holds (30 s at most).
        protected static void Until(Func<bool> condition, string what)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        // Runs the action on the first form of type T that opens (inside its modal loop, on the UI thread).
        protected static void WhenShown<T>(Action<T> action) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                timer.Dispose();
                action(form);
            };
            timer.Start();
        }

        protected static TControl Find<TControl>(Control form, string name) where TControl : Control
        {
            return (TControl)form.Controls.Find(name, true).Single();
        }

        // The lines the TortoiseSVN stand-ins logged, without the /hwnd argument.
        protected string[] Tortoise()
        {
            return File.Exists(Log) ? File.ReadAllLines(Log).Select(l => System.Text.RegularExpressions.Regex.Replace(l, " /hwnd:\\d+", "")).ToArray() : new string[0];
        }

        protected static string Run(string program, params string[] args)
        {
            var psi = new System.Diagnostics.ProcessStartInfo(program, string.Join(" ", args.Select(a => "'" + a + "'")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (var proc = System.Diagnostics.Process.Start(psi))
            {
                string output = proc.StandardOutput.ReadToEnd();
                proc.WaitForExit();
                Assert.True(proc.ExitCode == 0, program + " " + string.Join(" ", args));
                return output;
            }
        }

        protected static string Status(string path)
        {
            return WorkerFixture.Svn("status", "--depth", "empty", path).Trim();
        }
    }
}
