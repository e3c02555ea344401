using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PriveLix.Core;
using PriveLix.UI;
using PriveLix.VS.UI;
using Xunit;

namespace PriveLix.Tests
{
    // The dialog jobs, run as VS runs them: VsHost raises the command id,
    // the WinForms dialog opens (under Xvfb) and is driven through its controls, the worker does the Subversion work,
    // and the result is read back with svn or from the program. Each test also makes one mistake the dialog checks for.
    // Registration and About are driven in LicensingTests.cs (LicenceGateTests).
    // The jobs run in a working copy made as JobTests makes it; the tests are not derived from JobTests, so that its
    // own tests do not run again here.
    [Collection("TortoiseSVN")]
    public class DialogJobTests : IDisposable
    {
        readonly DialogJobs jobs = new DialogJobs();

        public void Dispose() { jobs.Dispose(); }

        [Fact] public void AddSolutionToANewRepository() { jobs.AddSolutionToANewRepository(); }
        [Fact] public void GetSolutionFromSubversion() { jobs.GetSolutionFromSubversion(); }
        [Fact] public void SwitchFromTheWorkingCopyUrlCombo() { jobs.SwitchFromTheWorkingCopyUrlCombo(); }
        [Fact] public void SwitchOverHttpsAsksToTrustTheCertificate() { jobs.SwitchOverHttpsAsksToTrustTheCertificate(); }
        [Fact] public void UpgradeWorkingCopyFormat() { jobs.UpgradeWorkingCopyFormat(); }
        [Fact] public void SetWorkingCopyRootByHand() { jobs.SetWorkingCopyRootByHand(); }
    }

    class DialogJobs : JobTests
    {
        // The wizard computes the working-copy root, creates a repository with trunk/branches/tags, checks
        // trunk out over the solution folder and adds the solution's files. Mistake: no folder for the repository.
        public void AddSolutionToANewRepository()
        {
            string solutionDir = Path.Combine(Dir, "seed", "Demo"), repo = Path.Combine(Dir, "newrepo");
            List<string> messages = null;
            InVs((vs, output) =>
            {
                messages = AnswerMessages(text => true);
                WhenShown<AddSolutionWizard>(w =>
                {
                    Button next = Find<Button>(w, "btnNext");
                    Assert.Equal(WizardPages.SetWorkingCopyRoot, w.CurrentPage);
                    Assert.Equal(solutionDir, Find<TextBox>(w, "txtWcRoot").Text);
                    next.PerformClick();
                    Find<RadioButton>(w, "rbAddToNewRepo").Checked = true;
                    next.PerformClick();
                    Find<TextBox>(w, "txtNewRepoLocation").Text = " ";
                    next.PerformClick();
                    Assert.Equal(WizardPages.SetNewRepository, w.CurrentPage);
                    Find<TextBox>(w, "txtNewRepoLocation").Text = repo;
                    next.PerformClick();
                    Assert.Equal(WizardPages.Confirm, w.CurrentPage);
                    next.PerformClick();
                    Until(() => w.CurrentPage == WizardPages.Finish, "the import");
                    next.PerformClick();
                });
                vs.Exec(Commands.AddSolution, null);
            }, Path.Combine(solutionDir, "Demo.sln"));

            Assert.Equal(new[] { AddSolutionPrompts.NewRepoLocationIsNotSpecified() }, messages);
            Assert.Equal(new Uri(repo).AbsoluteUri + "/trunk", WorkerFixture.Svn("info", "--show-item", "url", solutionDir).Trim());
            Assert.Equal("branches\ntags\ntrunk/", WorkerFixture.Svn("list", new Uri(repo).AbsoluteUri).Trim().Replace("/\n", "\n"));
            Assert.StartsWith("A ", Status(Path.Combine(solutionDir, "App", "Foo.cs")));
            Assert.StartsWith("A ", Status(Path.Combine(solutionDir, "Demo.sln")));
        }

        // Checkout into location\name, then VS opens the solution found there. Mistake: a URL with nothing behind it.
        public void GetSolutionFromSubversion()
        {
            string location = Path.Combine(Dir, "get");
            Directory.CreateDirectory(location);
            List<string> messages = null;
            string opened = null;
            InVs((vs, output) =>
            {
                messages = AnswerMessages(text => true);
                WhenShown<OpenSolutionDialog>(d =>
                {
                    ComboBox url = Find<ComboBox>(d, "cmbExistingRepoUrl");
                    Button ok = Find<Button>(d, "btnOK");
                    Find<TextBox>(d, "txtSolutionLocation").Text = location;
                    Find<TextBox>(d, "txtSolutionName").Text = "Demo";
                    url.Text = RepoUrl + "/nothing";
                    ok.PerformClick();
                    Until(() => messages.Count == 1 && ok.Enabled, "the checkout error");
                    url.Text = RepoUrl + "/trunk";
                    ok.PerformClick();
                });
                vs.Exec(Commands.GetSolution, null);
                opened = vs.GetSolutionFileName();
            }, null);

            Assert.Contains(RepoUrl + "/nothing", messages[0]);
            Assert.Equal(Path.Combine(location, "Demo", "Demo", "Demo.sln"), opened);
            Assert.Equal(RepoUrl + "/trunk", WorkerFixture.Svn("info", "--show-item", "url", Path.Combine(location, "Demo")).Trim());
            Assert.Equal("", WorkerFixture.Svn("status", Path.Combine(location, "Demo")).Trim());
        }

        // "Switch to other branch..." from the working-copy URL combo, then the URL the combo shows.
        // Mistake: a branch that does not exist; the switch fails with svn's message and the dialog stays. The URL is
        // then cut back to branches, and the branch is picked in the repository browser ("...").
        public void SwitchFromTheWorkingCopyUrlCombo()
        {
            string branch = RepoUrl + "/branches/b1";
            WorkerFixture.Svn("copy", "-m", "b1", RepoUrl + "/trunk", branch);
            WorkerFixture.Svn("mkdir", "-m", "tags", RepoUrl + "/tags");
            List<string> messages = null;
            InVs((vs, output) =>
            {
                Until(() => ComboText(vs) == RepoUrl + "/trunk", "the working-copy URL");
                messages = AnswerMessages(text => true);
                When(f => f.Name == "SwitchDialog", d =>
                {
                    TextBox url = Find<TextBox>(d, "txtUrl");
                    Button ok = Find<Button>(d, "btnOK");
                    Assert.Equal(RepoUrl + "/trunk", url.Text);
                    url.Text = RepoUrl + "/branches/none";
                    ok.PerformClick();
                    Until(() => messages.Count == 1, "the switch error");
                    Assert.True(d.Visible);
                    url.Text = RepoUrl + "/branches";
                    WhenShown<BrowseDialog>(b =>
                    {
                        TreeView tree = Find<TreeView>(b, "ctlTreeView");
                        Until(() => tree.SelectedNode != null, "the repository's folders");
                        TreeNode root = tree.Nodes.Cast<TreeNode>().Single();
                        Assert.Equal(RepoUrl, root.Text);
                        Assert.Equal(new[] { "branches", "tags", "trunk" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text));
                        Assert.Equal("branches", tree.SelectedNode.Text);
                        tree.SelectedNode.Expand();
                        tree.SelectedNode = tree.SelectedNode.Nodes.Cast<TreeNode>().Single(n => n.Text == "b1");
                        Find<Button>(b, "btnOK").PerformClick();
                    });
                    Find<Button>(d, "btnBrowse").PerformClick();
                    Assert.Equal(branch, url.Text);
                    ok.PerformClick();
                });
                string[] list = (string[])vs.Exec(Commands.WCRootComboGetList, null);
                vs.Exec(Commands.WCRootCombo, list.Last());
                Until(() => ComboText(vs) == branch, "the combo to show the branch");
            });

            Assert.Contains("/branches/none", messages.Single());
            Assert.Equal(branch, WorkerFixture.Svn("info", "--show-item", "url", Wc).Trim());
        }

        // The same switch in a working copy of the https server (tests/servers.sh), whose self-signed certificate svn
        // does not trust: the user is asked whether to trust it for this session, and the switch goes on once trusted.
        public void SwitchOverHttpsAsksToTrustTheCertificate()
        {
            string url = "https://127.0.0.1:8443/svn/repo/" + Guid.NewGuid().ToString("N"), wc = Path.Combine(Dir, "https-wc");
            string trust = "--trust-server-cert-failures=unknown-ca,cn-mismatch";
            WorkerFixture.Svn(trust, "import", "-m", "init", Path.Combine(Dir, "seed"), url + "/trunk");
            WorkerFixture.Svn(trust, "copy", "--parents", "-m", "b1", url + "/trunk", url + "/branches/b1");
            WorkerFixture.Svn(trust, "checkout", url + "/trunk", wc);
            List<string> messages = null;
            InVs((vs, output) =>
            {
                Until(() => ComboText(vs) == url + "/trunk", "the working-copy URL");
                messages = AnswerMessages(text => true);
                When(f => f.Name == "SwitchDialog", d =>
                {
                    Find<TextBox>(d, "txtUrl").Text = url + "/branches/b1";
                    Find<Button>(d, "btnOK").PerformClick();
                });
                string[] list = (string[])vs.Exec(Commands.WCRootComboGetList, null);
                vs.Exec(Commands.WCRootCombo, list.Last());
                Until(() => ComboText(vs) == url + "/branches/b1", "the combo to show the branch");
            }, Path.Combine(wc, "Demo", "Demo.sln"));

            Assert.Contains(messages, m => m.StartsWith("The server certificate for ") && m.EndsWith("Do you want to trust it for this session?"));
            Assert.Equal(url + "/branches/b1", WorkerFixture.Svn("info", "--show-item", "url", wc).Trim());
        }

        // A working copy as svn 1.7 left it (format 29, no inherited_props column; svn 1.14 makes only its own
        // format 31). The first confirmation is declined and nothing changes; the second upgrades it.
        public void UpgradeWorkingCopyFormat()
        {
            string db = Path.Combine(Wc, ".svn", "wc.db");
            Run("sqlite3", db, "ALTER TABLE NODES DROP COLUMN inherited_props; PRAGMA user_version = 29;");
            List<string> messages = null;
            int formatAfterNo = 0;
            InVs((vs, output) =>
            {
                bool yes = false;
                messages = AnswerMessages(text => yes);
                Until(() => TryExec(() => vs.Exec(Commands.UpgradeWcFormat, null)), "the upgrade command");
                formatAfterNo = Format(db);
                yes = true;
                vs.Exec(Commands.UpgradeWcFormat, null);
                VsHost.Program.Pump(); // the worker thread's last call back to the UI thread (AfterUpgrade)
                Until(() => ComboText(vs) == RepoUrl + "/trunk", "the upgraded working copy");
            });

            Assert.Equal(2, messages.Count);
            Assert.All(messages, m => Assert.EndsWith("Do you want to upgrade the working copy '" + Wc + "'?", m));
            Assert.Equal(29, formatAfterNo);
            Assert.Equal(31, Format(db));
            Assert.Equal("", WorkerFixture.Svn("status", Wc).Trim());
        }

        // The root given by hand (the solution folder) is stored in the solution and the program follows it.
        // Mistake: a folder that is not under Subversion; the warning is answered No and the dialog stays.
        public void SetWorkingCopyRootByHand()
        {
            List<string> messages = null;
            string variable = null;
            InVs((vs, output) =>
            {
                Until(() => ComboText(vs) == RepoUrl + "/trunk", "the working-copy URL");
                messages = AnswerMessages(text => false);
                WhenShown<WorkingCopyRootDialog>(d =>
                {
                    Assert.True(Find<RadioButton>(d, "rbAutomatic").Checked);
                    Find<RadioButton>(d, "rbManual").Checked = true;
                    TextBox path = Find<TextBox>(d, "tbWcPath");
                    path.Text = Path.Combine("..", "..");
                    Find<Button>(d, "btnOk").PerformClick();
                    Assert.True(d.Visible);
                    path.Text = ".";
                    Find<Button>(d, "btnOk").PerformClick();
                });
                vs.Exec(Commands.ConfigureDirectories, null);
                variable = vs.GetSolutionDTEVariable("PriveLixWorkingCopyRoot");
                Until(() => ComboText(vs) == RepoUrl + "/trunk/Demo", "the new working-copy root");
            });

            Assert.Equal(new[] { SetWorkingCopyRootPrompts.WcRootIsNotUnderSVN() }, messages);
            Assert.Equal(".", variable);
        }

        // Runs the action on the first visible form that matches (inside its modal loop, on the UI thread).
        static void When(Func<Form, bool> match, Action<Form> action)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (form == null)
                    return;
                timer.Dispose();
                action(form);
            };
            timer.Start();
        }

        // From now on, every message box that opens is read (Mono's MessageBox form keeps its text in msgbox_text)
        // and answered: OK, or Yes/No as yes(text) says.
        static List<string> AnswerMessages(Func<string, bool> yes)
        {
            List<string> texts = new List<string>();
            Type type = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic);
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType() == type && f.Visible).ToList())
                {
                    string text = (string)type.GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                    bool yesNo = (MessageBoxButtons)type.GetField("msgbox_buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box) == MessageBoxButtons.YesNo;
                    texts.Add(text);
                    box.DialogResult = !yesNo ? DialogResult.OK : yes(text) ? DialogResult.Yes : DialogResult.No;
                }
            };
            timer.Start();
            return texts;
        }

        // Runs a command once it is enabled (the program reads the working-copy state in the background).
        static bool TryExec(Action exec)
        {
            try
            {
                exec();
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        // The URL the working-copy combo shows (null while the combo is disabled).
        static string ComboText(VsHost.VisualStudioHost vs)
        {
            string text = null;
            TryExec(() => text = (string)vs.Exec(Commands.WCRootCombo, null));
            return text;
        }

        // The working-copy format: the SQLite user_version of wc.db (4 bytes big-endian at offset 60).
        static int Format(string db)
        {
            byte[] header = new byte[64];
            using (FileStream f = File.OpenRead(db))
                f.Read(header, 0, 64);
            return header[60] << 24 | header[61] << 16 | header[62] << 8 | header[63];
        }
    }
}
