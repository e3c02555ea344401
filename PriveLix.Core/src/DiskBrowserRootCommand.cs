/*
 * Opens an external disk browser on a folder picked in priority order: the solution file's parent
 * folder when a solution is open, otherwise the open workspace folder, otherwise the projects
 * directory. When all of these are null, nothing runs.
 */
#region Using Directives

using PriveLix.Utils;
using PriveLix.VS.Interface;

#endregion

namespace PriveLix.Core;

public class DiskBrowserRootCommand : VisualStudioCommand
{
    public DiskBrowserRootCommand(CommandContext ctx, IExternalCommandExecutor executor, bool isMainMenu)
        : base(ctx)
    {
        this.executor = executor;
        this.isMainMenu = isMainMenu;
    }

    public override void Exec()
    {
        string parentName = null;

        if (Context.VisualStudio.IsSolutionOpen())
        {
            var fileName = Context.VisualStudio.GetSolutionFileName();
            if (fileName != null)
            {
                parentName = fileName.GetParentName();
            }
        }
        else if (Context.VisualStudio.IsWorkspaceOpen())
        {
            var folder = Context.VisualStudio.GetWorkspaceFolder();
            if (folder != null)
            {
                parentName = folder;
            }
        }

        // This fallback also covers an open solution whose file name comes back null.
        if (parentName == null)
        {
            parentName = Context.VisualStudio.GetProjectsDirectory();
        }

        if (parentName != null)
        {
            executor.Run(parentName);
        }
    }

    /// <summary>
    /// The main-menu instance is always enabled. Other instances are enabled only when the integral
    /// working-copy root state is Versioned.
    /// </summary>
    public override CommandStatus GetStatus()
    {
        if (isMainMenu)
            return CommandStatus.Enabled;
        if (Context.WCRootInfoProvider.IntegralWcRootState == WcPathState.Versioned)
            return CommandStatus.Enabled;
        return CommandStatus.Disabled;
    }

    #region Private Members

    private readonly IExternalCommandExecutor executor;
    private readonly bool isMainMenu;

    #endregion
}
