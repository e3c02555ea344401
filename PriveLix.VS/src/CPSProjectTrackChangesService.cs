/*
 * Turns the files and folders that SDK-style projects report as added into one
 * CPSProjectNodesAdded event per batch, with properties built for each path against the current
 * solution. Both public entry points share RaiseNodesAdded and differ only in whether the paths
 * are directories.
 */
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    public class CPSProjectTrackChangesService : ICPSProjectTrackChangesService, SCPSProjectTrackChangesService
    {
        public event CPSProjectNodesAddedEventHandler CPSProjectNodesAdded;

        public void OnFilesAdded(IVsProject project, string[] files, bool changeAlreadyOccurred)
        {
            RaiseNodesAdded(project, files, false, changeAlreadyOccurred);
        }

        public void OnFoldersAdded(IVsProject project, string[] folders, bool changeAlreadyOccurred)
        {
            RaiseNodesAdded(project, folders, true, changeAlreadyOccurred);
        }

        private void RaiseNodesAdded(IVsProject project, string[] paths, bool isDir, bool changeAlreadyOccurred)
        {
            // With no subscribers or an empty batch, nothing is looked up and no event is raised.
            // A null array throws here once a handler is attached.
            if (CPSProjectNodesAdded == null || paths.Length == 0)
                return;

            // Fetched once per batch and shared by every node in it.
            IVsSolution solution = (IVsSolution)Package.GetGlobalService(typeof(SVsSolution));
            var nodes = new CPSProjectNodesAddedEventArgs.Node[paths.Length];
            for (int i = 0; i < paths.Length; i++)
            {
                // The flag set by the caller chooses the directory or file form. Paths keep their
                // input order, so nodes[i] describes paths[i].
                NodeProperties properties = isDir
                    ? NodeProperties.CreateDirProperties(solution, project, paths[i])
                    : NodeProperties.CreateFileProperties(solution, project, paths[i]);
                nodes[i] = new CPSProjectNodesAddedEventArgs.Node(paths[i], properties);
            }

            // Handlers run synchronously on the caller's thread, with changeAlreadyOccurred passed
            // through unchanged.
            CPSProjectNodesAdded(this, new CPSProjectNodesAddedEventArgs(nodes, changeAlreadyOccurred));
        }
    }
}
