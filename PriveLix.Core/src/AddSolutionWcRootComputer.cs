/*
 * Finds working-copy root directories for a solution by putting the directories of the solution
 * file, each project file and each project's files into a PathWood and reading back its roots.
 * ComputeWcRoot and GetSolutionRoots each build a new wood, so they reflect the file system at the
 * time of the call.
 */
namespace PriveLix.Core {
    using System;
    using PriveLix.Utils;
    using PriveLix.VS.Interface;
    using System.IO;

    public sealed class AddSolutionWcRootComputer {
        public static String ComputeWcRoot(String solutionFileName, ProjectInfo[] projects) {
            PathWood wood = MakeSolutionWood(solutionFileName, projects);
            // A single root is returned as is; with several, the first for which
            // IsPathDescendant(root, solution file) holds wins.
            if (wood.GetWoodRoots().Length == 1) {
                return wood.GetWoodRoots()[0];
            } else {
                foreach (String woodName in wood.GetWoodRoots())
                    if (FileUtils.IsPathDescendant(woodName, solutionFileName))
                        return woodName;
                // Also reached when the wood has no roots, giving the solution file's parent
                // directory.
                return FileUtils.GetParentName(solutionFileName);
            }
        }

        public static String[] GetSolutionRoots(String solutionFileName, ProjectInfo[] projects) {
            PathWood wood = MakeSolutionWood(solutionFileName, projects);
            return wood.GetWoodRoots();
        }

        /// <summary>
        /// Only an existing file is mapped to its parent; a directory or a path that does not exist
        /// is returned unchanged.
        /// </summary>
        private static String GetDirectoryName(String path) {
            if (File.Exists(path)) {
                return FileUtils.GetParentName(path);
            } else {
                return path;
            }
        }

        private static PathWood MakeSolutionWood(String solutionFileName, ProjectInfo[] projects) {
            PathWood wood = new PathWood();
            wood.Include(GetDirectoryName(solutionFileName));
            foreach (ProjectInfo project in projects) {
                // Paths failing IsCorrectFullPath are skipped, while the solution path is included
                // without this check.
                if (FileUtils.IsCorrectFullPath(project.ProjectFileName)) {
                    wood.Include(GetDirectoryName(project.ProjectFileName));
                }
                foreach (String projectFile in project.Files) {
                    if (FileUtils.IsCorrectFullPath(projectFile)) {
                        wood.Include(GetDirectoryName(projectFile));
                    }
                }
            }
            return wood;
        }
    }
}
