/*
 * Works out the solution's working-copy root, both as a path relative to the solution folder and
 * as a full path. A manual value stored in a solution variable takes precedence. Otherwise the
 * code walks up from the solution folder while each parent is versioned. Connect hooks solution
 * open and close; those events and SetWCRootRelativePath flush the caches and raise WCRootChanged.
 * The automatic result and the WcRootSet are cached until the next flush.
 */
using System;
using System.IO;
using PriveLix.VS.Interface;
using PriveLix.Utils;
using ManagedSVN;

namespace PriveLix.Core
{
    public class WcRootControl : IWcRootControl
    {
        /// <summary>
        /// Name of the solution variable that holds the manual relative root; an empty path is
        /// stored as ".".
        /// </summary>
        private const string WCROOT_GLOBALS_VARIABLE = "PriveLixWorkingCopyRoot";

        private event WCRootChangedEventHandler wcRootChanged;
        /// <summary>
        /// Holds one pair of solution folder and result; a lookup for any other folder returns
        /// null, so a result is never reused for another solution.
        /// </summary>
        private RelativePathCache relativePathCache = new RelativePathCache();
        private readonly IVisualStudio visualStudio;
        /// <summary>
        /// The manual relative root, loaded in FlushCaches while a solution is open and null
        /// otherwise.
        /// </summary>
        private string wcRootGlobalVariable;
        private string solutionDirCache;
        private WcRootSet wcRootsCache;

        public WcRootControl(IVisualStudio visualStudio)
        {
            this.visualStudio = visualStudio;
            this.solutionDirCache = null;
        }

        #region Class RelativePathCache

        private class RelativePathCache
        {
            private string solutionDir;
            private string relativePath;

            public string GetCachedValue(string solutionDir)
            {
                if (this.solutionDir == solutionDir)
                {
                    return relativePath;
                }
                else
                {
                    return null;
                }
            }

            public void Remember(string solutionDir, string relativePath)
            {
                this.solutionDir = solutionDir;
                this.relativePath = relativePath;
            }

            public void Flush()
            {
                this.solutionDir = null;
                this.relativePath = null;
            }
        }

        #endregion

        public event WCRootChangedEventHandler WCRootChanged
        {
            add { wcRootChanged += value; }
            remove { wcRootChanged -= value; }
        }

        /// <summary>
        /// Flushes immediately so the state matches whichever solution is already open.
        /// </summary>
        public void Connect()
        {
            visualStudio.SolutionOpened += OnSolutionOpened;
            visualStudio.SolutionClosed += OnSolutionClosed;

            FlushCaches();
        }

        public void Disconnect()
        {
            visualStudio.SolutionOpened -= OnSolutionOpened;
            visualStudio.SolutionClosed -= OnSolutionClosed;
        }

        /// <summary>
        /// Returns the full, case-corrected folder of the solution file, or null when there is no
        /// solution file name.
        /// </summary>
        private string GetSolutionDir()
        {
            if (solutionDirCache != null)
            {
                return solutionDirCache;
            }

            string solutionFileName = visualStudio.GetSolutionFileName();
            if (solutionFileName == null)
            {
                return null;
            }

            string dir = Path.GetDirectoryName(solutionFileName);
            dir = Path.GetFullPath(dir);
            dir = FileNameCaseResolver.CorrectPath(dir);

            return dir;
        }

        /// <summary>
        /// Resolves the relative root against the solution folder and normalises it; for C:\src\App
        /// and "..\.." it gives C:\.
        /// </summary>
        private string CreateFullWcRootPath(string wcRootRelativePath)
        {
            string solutionDir = GetSolutionDir();

            if (solutionDir == null)
                return null;

            string fullWcRootPath = Path.GetFullPath(Path.Combine(solutionDir, wcRootRelativePath));

            return FileUtils.NormalizePath(fullWcRootPath);
        }

        public string GetWCRootDirectory()
        {
            if (visualStudio.IsSolutionOpen() == false)
            {
                return null;
            }

            string wcrootRelativePath = GetWCRootRelativePath();

            if (wcrootRelativePath == null)
            {
                return null;
            }

            return CreateFullWcRootPath(wcrootRelativePath);
        }


        /// <summary>
        /// Returns the empty set when there is no root. The cached set is reused while its primary
        /// path is unchanged. It has no secondary roots, and its root information is loaded lazily
        /// through the lambda.
        /// </summary>
        public WcRootSet GetWCRoots()
        {
            string rootPath = GetWCRootDirectory();
            if (rootPath == null)
            {
                return WcRootSet.Empty;
            }

            if (wcRootsCache == null || wcRootsCache.PrimaryRootPath != rootPath)
            {
                wcRootsCache = new WcRootSet(new WcRootSet.WcRoot(rootPath, () => GetWcRootInfo(rootPath)), new WcRootSet.WcRoot[0]);
            }

            return wcRootsCache;
        }

        /// <summary>
        /// Logs any failure and returns null instead of throwing.
        /// </summary>
        private static PriveLix.Subversion.WcRootInfo GetWcRootInfo(string rootPath)
        {
            try
            {
                using (var client = new PriveLix.Subversion.SvnClient())
                {
                    return client.GetWcRoot(rootPath);
                }
            }
            catch (Exception exception)
            {
                Log.ReportException(exception);
                return null;
            }
        }

        /// <summary>
        /// The manual value wins; only when none is stored is the automatic one computed.
        /// </summary>
        public string GetWCRootRelativePath()
        {
            if (visualStudio.IsSolutionOpen() == false)
            {
                return null;
            }

            string wcrootRelativePath = GetManualWCRootRelativePath();

            if (wcrootRelativePath == null)
            {
                return GetAutomaticWCRootRelativePath();
            }

            return wcrootRelativePath;
        }

        public string GetManualWCRootRelativePath()
        {
            if (visualStudio.IsSolutionOpen() == false)
            {
                return null;
            }

            return wcRootGlobalVariable;
        }

        /// <summary>
        /// Keyed on the solution folder; the walk runs only once per folder until the next flush.
        /// FindDefaultWCRootRelativePath never returns null, so a cached result is always found
        /// again.
        /// </summary>
        public string GetAutomaticWCRootRelativePath()
        {
            if (visualStudio.IsSolutionOpen() == false)
            {
                return null;
            }

            string solutionDir = GetSolutionDir();
            if (solutionDir == null)
            {
                return null;
            }

            // Search cache

            string result = relativePathCache.GetCachedValue(solutionDir);

            if (result != null)
            {
                return result;
            }

            // Not found in cache - calculate value

            result = FindDefaultWCRootRelativePath(solutionDir);

            // Remember in cache

            relativePathCache.Remember(solutionDir, result);

            // Return result path        

            return result;
        }

        /// <summary>
        /// Also reloads the manual variable, so a value written by SetWCRootRelativePath is picked
        /// up here.
        /// </summary>
        public void FlushCaches()
        {
            relativePathCache.Flush();

            wcRootGlobalVariable = visualStudio.IsSolutionOpen() ? LoadWcRootVariable(visualStudio) : null;

            solutionDirCache = null;

            wcRootsCache = null;
        }

        /// <summary>
        /// Each versioned parent adds one ".." segment. If the parent and grandparent are versioned
        /// but the next folder up is not, the result is "..\.." on Windows. When the parent is not
        /// versioned it returns "", meaning the solution folder itself.
        /// </summary>
        protected virtual string FindDefaultWCRootRelativePath(string solutionDir)
        {
            string relative = String.Empty;

            string showHierarchyFolderName = solutionDir;

            // Check if parent folder is SVN folder
            string parentName = FileUtils.GetParentName(showHierarchyFolderName);

            using (Client client = new Client())
            {
                while (parentName != null && client.IsVersionedPath(parentName))
                {
                    showHierarchyFolderName = parentName;

                    parentName = FileUtils.GetParentName(showHierarchyFolderName);

                    if (relative.Length > 0)
                    {
                        relative += Path.DirectorySeparatorChar;
                    }

                    relative += ("..");
                }
            }

            return relative;
        }

        private void OnSolutionOpened(object sender, EventArgs e)
        {
            FlushCaches();

            FireWCRootChanged();
        }

        private void OnSolutionClosed(object sender, EventArgs e)
        {
            FlushCaches();

            FireWCRootChanged();
        }

        /// <summary>
        /// Saves first, then flushes so the new value is reloaded from the solution, then notifies
        /// listeners.
        /// </summary>
        public void SetWCRootRelativePath(string wcRootRelativePath)
        {
            SaveWcRootVariable(visualStudio, wcRootRelativePath);

            FlushCaches();

            FireWCRootChanged();
        }

        private void FireWCRootChanged()
        {
            if (wcRootChanged != null)
            {
                wcRootChanged(this);
            }
        }

        /// <summary>
        /// An empty path is saved as "."; LoadWcRootVariable maps "." back to "".
        /// </summary>
        private static void SaveWcRootVariable(IVisualStudio visualStudio, string path)
        {
            if (path == String.Empty)
            {
                path = ".";
            }

            visualStudio.SetSolutionDTEVariable(WCROOT_GLOBALS_VARIABLE, path);
        }

        private static string LoadWcRootVariable(IVisualStudio visualStudio)
        {
            string variable = visualStudio.GetSolutionDTEVariable(WCROOT_GLOBALS_VARIABLE);

            if (variable == ".")
            {
                variable = String.Empty;
            }

            return variable;
        }
    }
}
