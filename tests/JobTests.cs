using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using PriveLix.Core;
using PriveLix.UI;
using PriveLix.VS.Interface;
using PriveLix.VS.UI;
using VsHost;
using Xunit;

// The Coordinator starts and stops the worker pool (MSVN.Initialize/Terminate), and the TortoiseSVN stand-ins log to
// the file a process-wide variable names: the tests of this assembly run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PriveLix.Tests
{
    // One short test per job, run as VS runs the program: the Visual Studio stand-in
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
            // Options are kept per user; the one a test toggles starts at its default.
            new OptionsAccessor().SetShowUnversionedFilesInPendingChanges(false);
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

        // TortoiseSVN commands: TortoiseProc (TortoiseMerge for a patch) gets the verb and the path the command takes
        // from Solution Explorer's selection (Foo.cs), the active document (Foo.cs, caret on line 3) or the working-copy
        // root (main menu).
        [Theory]
        [InlineData("ItemShowHistory", "TortoiseProc.exe /command:log /path:{0} /notempfile")]
        [InlineData("ItemUpdate", "TortoiseProc.exe /command:update /path:{0} /notempfile")]
        [InlineData("ItemUpdateToRevision", "TortoiseProc.exe /command:update /path:{0} /notempfile /rev")]
        [InlineData("ItemCommit", "TortoiseProc.exe /command:commit /path:{0} /notempfile")]
        [InlineData("ItemBlame", "TortoiseProc.exe /command:blame /path:{0} /notempfile")]
        [InlineData("CodeBlame", "TortoiseProc.exe /command:blame /path:{0} /notempfile /line:3")]
        [InlineData("ItemRepoBrowser", "TortoiseProc.exe /command:repobrowser /path:{0} /notempfile")]
        [InlineData("ItemGetLock", "TortoiseProc.exe /command:lock /path:{0} /notempfile")]
        [InlineData("ItemMerge", "TortoiseProc.exe /command:merge /path:{0} /notempfile")]
        [InlineData("ItemRevert", "TortoiseProc.exe /command:revert /path:{0} /notempfile")]
        [InlineData("ItemProperties", "TortoiseProc.exe /command:properties /path:{0} /notempfile")]
        [InlineData("MainMenuCreatePatch", "TortoiseProc.exe /command:createpatch /path:{1} /notempfile")]
        [InlineData("Branch", "TortoiseProc.exe /command:copy /path:{1} /notempfile")]
        [InlineData("Switch", "TortoiseProc.exe /command:switch /path:{1} /notempfile")]
        [InlineData("MainMenuProperties", "TortoiseProc.exe /command:properties /path:{1} /notempfile")]
        [InlineData("CleanupWorkingCopy", "TortoiseProc.exe /command:cleanup /path:{1} /notempfile")]
        [InlineData("SolutionShowChanges", "TortoiseProc.exe /command:repostatus /path:{1} /notempfile")]
        [InlineData("MainMenuApplyPatch", "TortoiseMerge.exe /patchpath:{1}")]
        public void TortoiseSvnCommand(string command, string commandLine)
        {
            File.AppendAllText(Foo, "// changed\n");
            InVs((vs, output) =>
            {
                vs.Select(Foo);
                vs.Editor.Open(Foo).CaretLine = 2;
                vs.Exec(Program.CommandId(command), null);
                Until(() => Tortoise().Length > 0, "TortoiseProc");
            });
            Assert.Equal(new[] { string.Format(commandLine, Foo, Wc) }, Tortoise());
        }

        // Release lock: offered for a file locked in the working copy; TortoiseProc unlock of it.
        [Fact]
        public void ReleaseLockOfLockedItem()
        {
            WorkerFixture.Svn("lock", Foo);
            InVs((vs, output) =>
            {
                vs.Select(Foo);
                Until(() => vs.QueryCommandStatus(Commands.ItemReleaseLock) == CommandStatus.Enabled, "lock status");
                vs.Exec(Commands.ItemReleaseLock, null);
                Until(() => Tortoise().Length > 0, "TortoiseProc");
            });
            Assert.Equal(new[] { "TortoiseProc.exe /command:unlock /path:" + Foo + " /notempfile" }, Tortoise());
        }

        // Open in web interface from the code window: the working copy has no webviewer property, so the user is told
        // to configure one.
        [Fact]
        public void OpenInWebInterfaceAsksForItsProperty()
        {
            List<string> messages = null;
            InVs((vs, output) =>
            {
                messages = AnswerOk();
                vs.Editor.Open(Foo).CaretLine = 2;
                vs.Exec(Commands.CodeOpenWebInterface, null);
                Until(() => messages.Count > 0, "message box");
            });
            Assert.StartsWith("Web interface properties are not configured\n", messages.Single());
        }

        // Cleanup: greyed with no solution and on one not under version control; on a working copy the main menu offers
        // it and the solution's context menu hides it, unless the last operation was interrupted (its work queue holds an
        // item): then both offer it, and after the cleanup the subsystems restart and find the copy versioned again.
        [Fact]
        public void CleanupOfferedWhereNeeded()
        {
            string workQueue = Path.Combine(Wc, ".svn", "wc.db");
            InVs((vs, output) => Assert.Equal(CommandStatus.Disabled, vs.QueryCommandStatus(Commands.CleanupWorkingCopy)), null);
            InVs((vs, output) => Assert.Equal(CommandStatus.Disabled, vs.QueryCommandStatus(Commands.CleanupWorkingCopy)),
                Path.Combine(Dir, "seed", "Demo", "Demo.sln"));
            InVs((vs, output) =>
            {
                Assert.Equal(CommandStatus.Enabled, vs.QueryCommandStatus(Commands.CleanupWorkingCopy));
                Assert.Equal(CommandStatus.Invisible, vs.QueryCommandStatus(Commands.ContextCleanup));
            });
            Run("sqlite3", workQueue, "insert into WORK_QUEUE(work) values (zeroblob(1))");
            InVs((vs, output) =>
            {
                Assert.Equal(CommandStatus.Enabled, vs.QueryCommandStatus(Commands.ContextCleanup));
                Assert.Equal(CommandStatus.Enabled, vs.QueryCommandStatus(Commands.CleanupWorkingCopy));
                Run("sqlite3", workQueue, "delete from WORK_QUEUE");
                vs.Exec(Commands.ContextCleanup, null);
                Assert.Equal(CommandStatus.Invisible, vs.QueryCommandStatus(Commands.ContextCleanup));
            });
            Assert.Equal(new[] { "TortoiseProc.exe /command:cleanup /path:" + Path.Combine(Wc, "Demo") + " /notempfile" }, Tortoise());
        }

        // Status icons: Solution Explorer shows an unchanged file green and a changed one yellow.
        [Fact]
        public void StatusIconsOfChangedAndUnchangedFiles()
        {
            File.AppendAllText(Foo, "// changed\n");
            InVs((vs, output) =>
            {
                Until(() => vs.GetPathStatus(Foo) == PathStatus.Yellow, "Foo.cs yellow");
                Assert.Equal(PathStatus.Green, vs.GetPathStatus(Bar));
            });
        }

        // Refresh status: a change made outside VS shows after Refresh Status.
        [Fact]
        public void RefreshStatusShowsOutsideChange()
        {
            InVs((vs, output) =>
            {
                Until(() => vs.GetPathStatus(Bar) == PathStatus.Green, "Bar.cs green");
                File.AppendAllText(Bar, "// changed\n");
                vs.Exec(Commands.RefreshStatus, null);
                Until(() => vs.GetPathStatus(Bar) == PathStatus.Yellow, "Bar.cs yellow");
            });
        }

        // Pending Changes: the window lists the changed file; Revert from it (confirmed) reverts the file, and the open
        // document is reloaded.
        [Fact]
        public void PendingChangesListAndRevert()
        {
            string original = File.ReadAllText(Foo);
            File.AppendAllText(Foo, "// changed\n");
            InVs((vs, output) =>
            {
                var document = vs.Editor.Open(Foo);
                vs.Exec(Commands.PendingChanges, null);
                Until(() => vs.PendingChanges.Items.Any(i => i.FullPath == Foo), "Foo.cs in Pending Changes");
                vs.PendingChanges.Select(Foo);
                Click("OK");
                vs.Exec(Commands.PendingChangesRevert, null);
                Assert.Equal(original, document.Text);
            });
            Assert.Equal("", Status(Foo));
        }

        // Add, rename and delete in Solution Explorer become svn add, move and delete.
        [Fact]
        public void SolutionExplorerAddRenameRemove()
        {
            string baz = Path.Combine(App, "Baz.cs"), qux = Path.Combine(App, "Qux.cs");
            InVs((vs, output) =>
            {
                File.WriteAllText(baz, "class Baz {}\n");
                Assert.True(vs.ExplorerAdd(baz));
                Assert.True(vs.ExplorerRename(Bar, qux));
                Assert.True(vs.ExplorerRemove(Foo));
            });
            Assert.Equal("A       " + baz, Status(baz));
            Assert.Matches("^A  \\+    " + qux + "\n +> moved from .*Bar.cs$", Status(qux));
            Assert.Matches("^D       " + Bar + "\n +> moved to .*Qux.cs$", Status(Bar));
            Assert.Equal("D       " + Foo, Status(Foo));
            Assert.False(File.Exists(Foo));
        }

        // Add to Subversion of an unversioned file selected in Solution Explorer.
        [Fact]
        public void AddSelectedItem()
        {
            string baz = Path.Combine(App, "Baz.cs");
            File.WriteAllText(baz, "class Baz {}\n");
            InVs((vs, output) =>
            {
                vs.Select(baz);
                Until(() => vs.QueryCommandStatus(Commands.ItemAdd) == CommandStatus.Enabled, "Add enabled");
                vs.Exec(Commands.ItemAdd, null);
                Until(() => vs.GetPathStatus(baz) == PathStatus.Yellow, "Baz.cs yellow without Refresh Status");
                Assert.NotEqual(CommandStatus.Enabled, vs.QueryCommandStatus(Commands.ItemAdd));
            });
            Assert.Equal("A       " + baz, Status(baz));
        }

        // Exclude: the file leaves version control, stays on disk and is ignored.
        [Fact]
        public void ExcludeSelectedItem()
        {
            InVs((vs, output) =>
            {
                vs.Select(Bar);
                Until(() => vs.GetPathStatus(Bar) == PathStatus.Green, "Bar.cs green");
                vs.Exec(Commands.ItemExclude, null);
                Until(() => vs.GetPathStatus(Bar) == PathStatus.Yellow, "Bar.cs yellow (deleted) without Refresh Status");
            });
            Assert.Equal("D       " + Bar, Status(Bar));
            Assert.True(File.Exists(Bar));
            Assert.Contains("Bar.cs", WorkerFixture.Svn("propget", "svn:ignore", App));
        }

        // Add to ignore list from Pending Changes: svn:ignore of the parent folder names the file.
        [Fact]
        public void AddToIgnoreListFromPendingChanges()
        {
            string log = Path.Combine(App, "build.log"), obj = Path.Combine(App, "obj");
            File.WriteAllText(log, "x\n");
            Directory.CreateDirectory(obj);
            InVs((vs, output) =>
            {
                vs.Exec(Commands.PendingChangesShowUnversioned, null);
                Until(() => vs.PendingChanges.Items.Any(i => i.FullPath == log), "build.log in Pending Changes");
                // An unversioned folder is a folder row.
                Assert.True(vs.PendingChanges.Items.Single(i => i.FullPath == obj).IsFolder);
                vs.PendingChanges.Select(log);
                vs.Exec(Commands.PendingChangesAddToIgnoreList, null);
            });
            Assert.Contains("build.log", WorkerFixture.Svn("propget", "svn:ignore", App));
        }

        // Quick diff: the line typed in an open document gets a marker, unsaved, and Next Change goes to it; reverting
        // that block brings back the committed text in the editor, and no change is left to go to.
        [Fact]
        public void QuickDiffMarkerAndRevertBlock()
        {
            string committed = File.ReadAllText(Foo);
            InVs((vs, output) =>
            {
                Program.Do(vs, new[] { "--doc", Foo }, 0);
                Program.Do(vs, new[] { "--type", Foo + ":3", "    int changed;" }, 0);
                HostTextBuffer buffer = vs.Editor.Find(Foo);
                Until(() => buffer.Markers.Length > 0 && vs.GetPathStatus(Foo) == PathStatus.Yellow, "a quick diff marker, Foo.cs yellow");
                Program.Pump(1000); // the quick diff's work for the status change is done: only the edits below redo it
                Assert.Equal(2, buffer.Markers.Single().ModifiedStart);
                vs.Exec(Commands.QuickDiffNext, null);
                Assert.Equal(2, buffer.CaretLine);
                vs.Exec(Commands.QuickDiffRevert, null);
                Assert.Equal(committed, buffer.Text);
                Until(() => buffer.Markers.Length == 0, "no quick diff marker");
                buffer.CaretLine = 0;
                vs.Exec(Commands.QuickDiffNext, null);
                Assert.Equal(0, buffer.CaretLine);
            });
        }

        // QueryEdit on a file with svn:needs-lock: the first edit asks TortoiseProc to lock it.
        [Fact]
        public void EditOfNeedsLockFileGetsLock()
        {
            WorkerFixture.Svn("propset", "svn:needs-lock", "*", Foo);
            WorkerFixture.Svn("commit", "-m", "needs lock", Wc);
            InVs((vs, output) =>
            {
                Until(() => vs.GetPathStatus(Foo) == PathStatus.Green, "Foo.cs status");
                VSQueryEditResultFlags flags;
                vs.QueryEdit(Foo, out flags);
                Until(() => Tortoise().Length > 0, "TortoiseProc");
            });
            Assert.Equal(new[] { "TortoiseProc.exe /command:lock /path:" + Foo + " /notempfile" }, Tortoise());
        }

        // Options: Tools > Options shows the General and Code Review pages; on OK each page stores what it shows. An
        // ignore pattern with a slash is refused with its message and the dialog stays open.
        [Fact]
        public void OptionsPagesStoreTheirSettings()
        {
            OptionsAccessor options = new OptionsAccessor();
            string[] ignores = options.GetNewProjectIgnores();
            bool quickDiff = options.IsQuickDiffEnabled();
            StatusIconsStyle iconsStyle = options.GetStatusIconsStyle();
            List<string> messages = null;
            try
            {
                InVs((vs, output) =>
                {
                    messages = AnswerOk();
                    WhenShown<Form>(dialog =>
                    {
                        Find<TextBox>(dialog, "edtIgnores").Text = "bin/Debug";
                        Find<Button>(dialog, "OK").PerformClick();
                        Assert.True(dialog.Visible);
                        Find<TextBox>(dialog, "edtIgnores").Lines = new[] { "bin", "obj", "*.tmp" };
                        Find<CheckBox>(dialog, "chkQuickDiff").Checked = !quickDiff;
                        Find<RadioButton>(dialog, iconsStyle == StatusIconsStyle.HighContrast ? "rbTrafficLights" : "rbHighContrast").Checked = true;
                        Find<Button>(dialog, "OK").PerformClick();
                    });
                    vs.Exec(Commands.Options, null);
                });
                Assert.Equal(new[] { OptionsPrompts.IgnoreContainsSlash("bin/Debug") }, messages);
                Assert.Equal(new[] { "bin", "obj", "*.tmp" }, options.GetNewProjectIgnores());
                Assert.Equal(!quickDiff, options.IsQuickDiffEnabled());
                Assert.NotEqual(iconsStyle, options.GetStatusIconsStyle());
            }
            finally
            {
                options.SetStatusIconsStyle(iconsStyle);
                options.SetNewProjectIgnores(ignores);
                options.SetQuickDiffEnabled(quickDiff);
            }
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

        // Answers every message box that opens with its first button; returns the list their texts go to.
        protected static List<string> AnswerOk()
        {
            List<string> texts = new List<string>();
            Type type = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic);
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType() == type && f.Visible).ToList())
                {
                    texts.Add((string)type.GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.Controls.OfType<Button>().First().PerformClick();
                }
            };
            timer.Start();
            return texts;
        }

        // Clicks the button of that text on the next message box (or dialog) that opens.
        protected static void Click(string buttonText)
        {
            WhenShown<Form>(form => form.Controls.OfType<Button>().Single(b => b.Text == buttonText).PerformClick());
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
