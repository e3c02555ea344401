/*
 * Starts the repository configurator. It opens on the URL of the open solution's or workspace's
 * folder when that folder is versioned, and without a URL otherwise. Messages go through a
 * message-box executor owned by the main window handle.
 */
#region Using Directives

using System.Windows.Forms;
using PriveLix.Subversion;
using PriveLix.Utils;
using PriveLix.VS.Interface;

#endregion

namespace PriveLix.Core;

public class RepoCfgRootCommand : VisualStudioCommand
{
    public RepoCfgRootCommand(CommandContext ctx, bool isMainMenu) : base(ctx)
    {
        this.isMainMenu = isMainMenu;
    }

    public override void Exec()
    {
        var hWnd = Context.VisualStudio.GetMainWindow();

        var controller = new RepoCfgController(Context.RepositoryConfigurator, new MessageBoxExecutor(hWnd));
        string parentName = null;
        string reposUrl = null;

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
            // The client is disposed right after the lookup. An unversioned folder leaves reposUrl
            // null, and the URL is queried only for versioned paths.
            using (var svnClient = new SvnClient())
            {
                if (svnClient.IsVersionedPath(parentName))
                {
                    reposUrl = svnClient.GetURL(parentName);
                }
            }
        }

        // With no URL, the configurator starts through its parameterless overload.
        if (reposUrl != null)
        {
            controller.StartConfigurator(reposUrl);
        }
        else
        {
            controller.StartConfigurator();
        }
    }

    /// <summary>
    /// Always disabled when the configurator is not installed. When it is installed, the main-menu
    /// instance is enabled, and other instances are enabled only when the integral root state is
    /// Versioned.
    /// </summary>
    public override CommandStatus GetStatus()
    {
        if (Context.RepositoryConfigurator.IsInstalled)
        {
            if (isMainMenu)
                return CommandStatus.Enabled;
            if (Context.WCRootInfoProvider.IntegralWcRootState == WcPathState.Versioned)
                return CommandStatus.Enabled;
            return CommandStatus.Disabled;
        }

        return CommandStatus.Disabled;
    }

    #region Private Members

    private readonly bool isMainMenu;

    #endregion
}
