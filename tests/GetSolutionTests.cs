using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PriveLix.Core;
using PriveLix.VS.Interface;
using PriveLix.VS.UI;
using VsHost;
using Xunit;

namespace PriveLix.Tests
{
    // From the File menu (FileMenuGetSolution): the newer Get Solution, GetSolutionCommand over
    // GetSolutionContentViewModel. Its wizard and solution list are WPF views; here the test acts the user's part at
    // their view models, calling them as the wizard pages do (009 GetSolutionRepositoryURLPage, GetSolutionWcLocationPage,
    // WizardConfirmationPage). One of the EventJobTests, in the working copy JobTests makes.
    public partial class EventJobTests
    {
        [Fact] public void GetSolutionFromTheFileMenu() { jobs.GetSolutionFromTheFileMenu(); }
    }

    partial class EventJobs
    {
        // Checkout into location\name through the worker, then VS opens the solution picked from the list. Mistakes: a URL
        // with nothing behind it, a URL naming a file, no working-copy name (the reasons the pages read).
        public void GetSolutionFromTheFileMenu()
        {
            string location = Path.Combine(Dir, "get");
            Directory.CreateDirectory(location);
            var reasons = new List<object>();
            List<string> listed = null;
            string opened = null;
            List<string> messages = null;
            InVs((vs, output) =>
            {
                messages = AnswerOk();
                var views = (HostUIFactory)vs.UIFactory;
                views.GetSolutionView = model => new ShownBy(() =>
                {
                    foreach (string url in new[] { RepoUrl + "/nothing", RepoUrl + "/trunk/Demo/Demo.sln" })
                    {
                        model.RepositoryUrl = url;
                        reasons.Add(Assert.Throws<GetSolutionRepositoryURLException>(() => Wait(model.CheckRepositoryUrlAsync(Status()))).Reason);
                    }
                    model.RepositoryUrl = RepoUrl + "/trunk";
                    Wait(model.CheckRepositoryUrlAsync(Status()));
                    model.SolutionLocation = location;
                    model.SolutionName = " ";
                    reasons.Add(Assert.Throws<GetSolutionWcRootException>(() => model.ValidateWcRoot()).Reason);
                    model.SolutionName = "Demo";
                    model.ValidateWcRoot();
                    Wait(model.ApplyToModelAsync(model.CreateApplyStatusViewModel()));
                });
                views.SelectSolutionView = model => new ShownBy(() =>
                {
                    listed = model.Items.Select(item => item.Type + " " + item.Path).ToList();
                    model.Result = model.Items[0];
                });
                vs.Exec(Commands.FileMenuGetSolution, null);
                opened = vs.GetSolutionFileName();
            }, null);

            Assert.Empty(messages);
            string wc = Path.Combine(location, "Demo"), sln = Path.Combine(wc, "Demo", "Demo.sln");
            Assert.Equal(new object[] { GetSolutionRepositoryURLExceptionReason.DoesNotExist, GetSolutionRepositoryURLExceptionReason.File,
                GetSolutionWcRootExceptionReason.NoName }, reasons);
            Assert.Equal(new[] { SelectSolutionItemType.SolutionFile + " " + sln, SelectSolutionItemType.WorkspaceRoot + " " + wc }, listed);
            Assert.Equal(sln, opened);
            Assert.Equal(RepoUrl + "/trunk", WorkerFixture.Svn("info", "--show-item", "url", wc).Trim());
            Assert.Equal("", WorkerFixture.Svn("status", wc).Trim());
        }

        static OperationStatusViewModel Status()
        {
            return new OperationStatusViewModel("Get Solution from Subversion", true, "Cancelling...");
        }

        // As the status view's modal loop: the main thread runs on until the operation ends.
        static void Wait(Task task)
        {
            Until(() => task.IsCompleted, "the operation");
            task.GetAwaiter().GetResult();
        }

        class ShownBy : IDialogView
        {
            readonly Action user;

            public ShownBy(Action user) { this.user = user; }

            public void ShowModal() { user(); }
        }
    }
}
