/*
 * Opens the repository browser on the solution file's parent folder when a solution is open, or on
 * the open workspace folder otherwise. When neither is known, it opens the browser without a path.
 * Every target is accepted and multi-selection is off.
 */
#region Using Directives

using PriveLix.Utils;
using PriveLix.VS.Interface;

#endregion

namespace PriveLix.Core;

public class RepoBrowserRootCommand : TortoiseSvnCommand
{
    public RepoBrowserRootCommand(CommandContext ctx, ICommandTargetProvider targetProvider, bool isMainMenu) : base(ctx, targetProvider)
    {
        this.isMainMenu = isMainMenu;
    }

    protected override void ExecTortoise()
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

        if (parentName != null)
        {
            InvokeTortoiseExecutor(Context.TortoiseSvn.RepoBrowserPath(parentName), false);
        }
        else
        {
            // Reached when no solution or workspace is open, or when either one reports a null
            // path.
            InvokeTortoiseExecutor(Context.TortoiseSvn.RepoBrowser(), false);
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

    protected override bool IsApplicableForTarget(Target target)
    {
        return true;
    }

    protected override bool IsMultiSelectionSupported()
    {
        return false;
    }

    #region Private Members

    private readonly bool isMainMenu;

    #endregion
}
