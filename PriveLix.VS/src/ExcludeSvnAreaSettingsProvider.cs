/*
 * Supplies workspace settings that exclude the .svn and _svn folders. The MEF-exported factory
 * creates one provider per workspace. The provider answers only a VSWorkspaceSettings query scoped
 * to the workspace location, and every other query gets null. OnWorkspaceSettingsChanged is never
 * raised here, and DisposeAsync has nothing to release.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Workspace;
using Microsoft.VisualStudio.Workspace.Settings;
using PriveLix.Utils;


namespace PriveLix.VS
{
    internal class ExcludeSvnAreaSettingsProvider : IWorkspaceSettingsProvider
    {
        public ExcludeSvnAreaSettingsProvider(IWorkspace workspace)
        {
            this.workspace = workspace;
        }

        public AsyncEvent<WorkspaceSettingsChangedEventArgs> OnWorkspaceSettingsChanged { get; set; }

        public Task DisposeAsync()
        {
            return Task.CompletedTask;
        }

        public IWorkspaceSettingsSource GetSingleSettings(string type, string scopePath)
        {
            // The type name is compared ignoring case. The scope must equal workspace.Location
            // itself, so a subfolder scope gets null.
            if (String.Compare(type, "VSWorkspaceSettings", StringComparison.OrdinalIgnoreCase) == 0 &&
                PathComparer.OrdinalIgnoreCase.Compare(scopePath, this.workspace.Location) == 0)
            {
                return new ExcludedItemsSettingsSource(new string[] { ".svn", "_svn" });
            }

            return null;
        }


        private readonly IWorkspace workspace;
    }


    [Export(typeof(IWorkspaceSettingsProviderFactory))]
    internal sealed class ExcludeSvnAreaSettingsProviderFactory : IWorkspaceSettingsProviderFactory
    {
        public int Priority => 100;

        public IWorkspaceSettingsProvider CreateSettingsProvider(IWorkspace workspace)
        {
            return new ExcludeSvnAreaSettingsProvider(workspace);
        }
    }
}
