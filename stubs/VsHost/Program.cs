// Stand-in for Visual Studio (see VsHost.cs): its Main does the host's part and no more. It creates the PriveLix
// Coordinator as the package does (PriveLix.VS/src/PriveLix.cs), opens the solution named first on its command
// line (if one is named), then does in order what the rest names, raising the events VS raises, and pumps the window
// messages between.
//   VsHost.exe [Solution.sln] [action ...]
//     CommandName[=value] | 0xID[=value]   run a command (a PriveLix.VS.UI.Commands name or id) as VS does: its state
//                                          is asked first, and it runs only when enabled; value is the command's input
//     --select path[,path...]              select items in Solution Explorer (and Folder View)
//     --doc path[:line]                    open a document (or bring it to front) with the caret on line (from 1)
//     --type path:line text                the user types: line (from 1) becomes text; \n in text breaks lines
//     --pc path                            select the row of path in the Pending Changes window
//     --add path | --rename old new | --remove path    add, rename or delete an item in Solution Explorer
//     --edit path                          the editor asks whether path may be edited (the first keystroke)
//     --status path                        print the status icon Solution Explorer shows for path
//     --merge accept|cancel                finish the last merge window
//     --save                               save all documents
//     --open Solution.sln | --close        open another solution, close the solution
// The Output pane is printed to stdout; the host's own notes and errors go to stderr.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PriveLix.VS.Interface;
using PriveLix.VS.UI;

namespace VsHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 0 || args[0] == "--help")
            {
                Console.Error.WriteLine("usage: VsHost.exe [Solution.sln] [action ...]  (see the top of stubs/VsHost/Program.cs)");
                return 2;
            }

            int failures = 0;
            string solution = args[0].EndsWith(".sln", StringComparison.OrdinalIgnoreCase) ? args[0] : null;
            Session(solution, (visualStudio, outputWindow) =>
            {
                for (int i = solution == null ? 0 : 1; i < args.Length; i++)
                {
                    try
                    {
                        i = Do(visualStudio, args, i);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("VsHost: {0}: {1}", args[i], e.Message);
                        failures++;
                    }
                    Pump();
                }
            });
            return failures == 0 ? 0 : 1;
        }

        /// <summary>
        /// VS starts with its main window, loads the package, opens the solution (if one is named); the user works (body); the
        /// solution closes and VS exits. Runs on the calling thread, which must be an STA thread.
        /// </summary>
        public static void Session(string solution, Action<VisualStudioHost, OutputPane> body)
        {
            using (Form mainWindow = new Form { Text = "Visual Studio" })
            {
                WindowsFormsSynchronizationContext.AutoInstall = false;
                SynchronizationContext.SetSynchronizationContext(new MainThreadContext(mainWindow));
                VisualStudioHost visualStudio = new VisualStudioHost(mainWindow);
                OutputPane outputWindow = new OutputPane();
                using (IDisposable package = CreatePackage(visualStudio, outputWindow))
                {
                    if (solution != null)
                        visualStudio.OpenSolution(solution);
                    Pump();
                    body(visualStudio, outputWindow);
                    if (visualStudio.IsSolutionOpen())
                        visualStudio.CloseSolution();
                }
            }
        }

        /// <summary>What the package does when VS loads it (PriveLix.VS/src/PriveLix.cs InitializeCoordinator).</summary>
        public static IDisposable CreatePackage(IVisualStudio visualStudio, IOutputWindow outputWindow)
        {
            return new PriveLix.Core.Coordinator(visualStudio, outputWindow);
        }

        /// <summary>Does the action at args[i]; returns the index of its last argument.</summary>
        public static int Do(VisualStudioHost vs, string[] args, int i)
        {
            switch (args[i])
            {
                case "--select":
                    vs.Select(args[++i].Split(','));
                    return i;
                case "--doc":
                {
                    int line;
                    string path = SplitLine(args[++i], out line);
                    vs.Editor.Open(path).CaretLine = Math.Max(line - 1, 0);
                    return i;
                }
                case "--type":
                {
                    int line;
                    string path = SplitLine(args[++i], out line);
                    HostTextBuffer buffer = vs.Editor.Open(path);
                    buffer.CaretLine = line - 1;
                    EolType eol;
                    buffer.GetLine(line - 1, out eol);
                    string text = args[++i].Replace("\\n", "\n");
                    if (vs.QueryEdit(path, out _) != VSQueryEditResult.QER_EditOK)
                        throw new InvalidOperationException("the editor refuses the edit");
                    buffer.ReplaceLines(line - 1, line, eol == EolType.EOF ? text : text + "\n");
                    return i;
                }
                case "--pc":
                    vs.PendingChanges.Select(args[++i]);
                    return i;
                case "--add":
                    Report("add", vs.ExplorerAdd(args[++i]));
                    return i;
                case "--rename":
                    Report("rename", vs.ExplorerRename(args[i + 1], args[i + 2]));
                    return i + 2;
                case "--remove":
                    Report("remove", vs.ExplorerRemove(args[++i]));
                    return i;
                case "--edit":
                {
                    VSQueryEditResultFlags flags;
                    VSQueryEditResult verdict = vs.QueryEdit(args[++i], out flags);
                    Console.Error.WriteLine("VsHost: edit {0}: {1} ({2})", args[i], verdict, flags);
                    return i;
                }
                case "--status":
                    Console.Error.WriteLine("VsHost: status {0}: {1}", args[++i], new[] { "None", "Green", "Yellow", "Red" }[(int)vs.GetPathStatus(args[i])]);
                    return i;
                case "--merge":
                    vs.Diff.MergeWindows.Last().Finish(args[++i] == "accept");
                    return i;
                case "--save":
                    vs.SaveAll();
                    return i;
                case "--open":
                    vs.OpenSolution(args[++i]);
                    return i;
                case "--close":
                    vs.CloseSolution();
                    return i;
            }

            string name = args[i], value = null;
            int eq = name.IndexOf('=');
            if (eq > 0)
            {
                value = name.Substring(eq + 1);
                name = name.Substring(0, eq);
            }
            object result = vs.Exec(CommandId(name), value);
            if (result != null)
                Console.Error.WriteLine("VsHost: {0} returned {1}", name, result is Array a ? string.Join(", ", a.Cast<object>()) : result);
            return i;
        }

        /// <summary>A command's id from its name in PriveLix.VS.UI.Commands, or from a number (decimal or 0x hex).</summary>
        public static int CommandId(string name)
        {
            if (name.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return Convert.ToInt32(name.Substring(2), 16);
            int id;
            if (int.TryParse(name, out id))
                return id;
            FieldInfo field = typeof(Commands).GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.IsLiteral && string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            if (field == null)
                throw new ArgumentException("no command of that name in PriveLix.VS.UI.Commands");
            return (int)field.GetRawConstantValue();
        }

        /// <summary>Lets the window messages the program posted run for a while, as VS does between user actions.</summary>
        public static void Pump(int quietMilliseconds = 300)
        {
            for (int waited = 0; waited < quietMilliseconds; waited += 20)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Application.DoEvents();
        }

        /// <summary>
        /// VS's main thread runs what other threads post to it through its message loop. (Mono's
        /// WindowsFormsSynchronizationContext posts to the thread that first used it, which is not this one when
        /// sessions run one after another on new threads, as the tests run them; so WinForms does not install it.)
        /// </summary>
        class MainThreadContext : SynchronizationContext
        {
            readonly Control mainWindow;

            public MainThreadContext(Control mainWindow)
            {
                this.mainWindow = mainWindow;
                mainWindow.CreateControl();
                IntPtr unused = mainWindow.Handle;
            }

            public override void Post(SendOrPostCallback d, object state) { mainWindow.BeginInvoke(d, state); }

            public override void Send(SendOrPostCallback d, object state) { mainWindow.Invoke(d, state); }

            public override SynchronizationContext CreateCopy() { return this; }
        }

        static string SplitLine(string arg, out int line)
        {
            int colon = arg.LastIndexOf(':');
            if (colon > 0 && int.TryParse(arg.Substring(colon + 1), out line))
                return arg.Substring(0, colon);
            line = 1;
            return arg;
        }

        static void Report(string action, bool done)
        {
            if (!done)
                Console.Error.WriteLine("VsHost: the {0} was refused", action);
        }
    }
}
