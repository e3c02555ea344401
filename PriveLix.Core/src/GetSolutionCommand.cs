/*
 * Runs a two-dialog checkout flow. The first modal dialog collects the repository URL and the
 * target folder and yields the found solutions plus the working-copy root. The second dialog lets
 * the user pick one of those, which is then opened as a solution or as a folder.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using PriveLix.Utils;
using PriveLix.VS.Interface;

#endregion

namespace PriveLix.Core;

public class GetSolutionCommand : VisualStudioCommand
{
    public GetSolutionCommand(CommandContext ctx) : base(ctx)
    {
    }

    public override void Exec()
    {
        // The most recent URL history entry is preselected. An empty history leaves the URL empty.
        var repos = Context.TortoiseSvn.GetRepoURLHistory("");
        var url = repos.Length > 0 ? repos[0] : "";
        var targetDir = Context.OptionsAccessor.GetProjectsCheckoutDir();
        // An empty configured checkout directory falls back to the projects directory.
        if (targetDir.Length == 0)
        {
            targetDir = Context.VisualStudio.GetProjectsDirectory();
        }
        // Proposes a numbered folder name from the pattern with a limit of 1000. A null result
        // leaves the proposed name empty, and otherwise the name is shown relative to targetDir.
        var proposedTarget = targetDir.GetNumberedPathName("Project{0}", 1000);
        var proposedTargetName = proposedTarget == null ? "" : targetDir.GetRelativePath(proposedTarget);
        var proposedOmitChkoutRoot = true;
        GetSolutionResult result = null;
        using (var viewModel = new GetSolutionContentViewModel(Context, repos, url, proposedTargetName, targetDir, proposedOmitChkoutRoot))
        {
            var view = Context.UIFactory.CreateGetSolutionView(viewModel);
            view.ShowModal();
            // The result is read before the view model is disposed at the end of the using block.
            result = viewModel.Result;
        }

        // A null result ends the command with nothing opened.
        if (result != null)
        {
            var items = new List<ISelectSolutionItem>(result.Solutions.Count + 1);
            foreach (var solution in result.Solutions)
            {
                items.Add(new SelectSolutionItem(solution, SelectSolutionItemType.Solution));
            }
            // The working-copy root is appended last as a folder choice, so the list has at least
            // one entry even when no solution was found.
            items.Add(new SelectSolutionItem(result.WcRoot, SelectSolutionItemType.Folder));
            var selectDialog = new SelectSolutionViewModel(items);

            var selectView = Context.UIFactory.CreateSelectSolutionView(selectDialog);
            selectView.ShowModal();

            var item = selectDialog.Result;
            // A null selection opens nothing.
            if (item != null)
            {
                if (item.Type == SelectSolutionItemType.Solution)
                {
                    Context.VisualStudio.OpenSolution(item.Path);
                }
                else if (item.Type == SelectSolutionItemType.Folder)
                {
                    Context.VisualStudio.OpenFolder(item.Path);
                }
            }
        }
    }

    public override CommandStatus GetStatus()
    {
        return CommandStatus.Enabled;
    }
}
