/*
 * Shared steps of adding files and folders to the working copy: finding the unversioned folders
 * between a path and its nearest versioned ancestor, adding a folder with its ignore patterns, and
 * adding the listed files of a folder tree together with the folders that hold them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using ManagedSVN;
using PriveLix.Utils;

namespace PriveLix.Core
{
    public static class FileOpHelper
    {
        /// <summary>
        /// Returns the unversioned folders above the path, outermost first, up to the nearest
        /// versioned one; null when no folder up to the working-copy root is versioned.
        /// Example: root C:\wc versioned, path C:\wc\a\b\c.cs with a and b unversioned gives
        /// [C:\wc\a, C:\wc\a\b].
        /// </summary>
        public static string[] GetUnversionedParents(Client client, string wcroot, string path)
        {
            List<string> parents = new List<string>();
            string parent = FileUtils.GetParentName(path);
            while (!string.IsNullOrEmpty(parent) && FileUtils.IsPathDescendant(wcroot, parent))
            {
                if (client.IsVersionedPath(parent))
                {
                    parents.Reverse();
                    return parents.ToArray();
                }
                parents.Add(parent);
                parent = FileUtils.GetParentName(parent);
            }
            return null;
        }

        /// <summary>
        /// Finds the nearest versioned folder above the path.
        /// </summary>
        public static bool HasSVNParent(Client client, string path, out string svnFolder)
        {
            string parent = FileUtils.GetParentName(path);
            while (!string.IsNullOrEmpty(parent))
            {
                if (client.IsVersionedPath(parent))
                {
                    svnFolder = parent;
                    return true;
                }
                string next = FileUtils.GetParentName(parent);
                if (next == parent)
                {
                    break;
                }
                parent = next;
            }
            svnFolder = null;
            return false;
        }

        /// <summary>
        /// Adds the folder (without its content) and its unversioned parents, then merges the
        /// patterns into its svn:ignore list. Nothing is added when no parent is versioned.
        /// </summary>
        public static void EnsureDirAddedWithIgnores(Client client, string wcroot, string dir, string[] ignores)
        {
            if (!client.IsVersionedPath(dir))
            {
                if (!AddWithParents(client, wcroot, dir))
                {
                    return;
                }
            }

            string[] existing = IgnoreManager.GetIgnores(client, dir);
            string[] merged = IgnoreManager.MergeIgnores(existing, ignores);
            if (merged.Length != existing.Length)
            {
                IgnoreManager.SetIgnores(client, dir, merged);
            }
        }

        /// <summary>
        /// Walks the folder tree and adds each file that the filter lists, with the folders that
        /// lead to it. Administrative folders are not entered.
        /// </summary>
        public static void AddRecursivelyUsingFilter(Client client, ILogger logger, string wcroot, string dir, StringDictionary filesToAdd)
        {
            if (!Directory.Exists(dir))
            {
                return;
            }

            foreach (string file in Directory.GetFiles(dir))
            {
                if (filesToAdd.ContainsKey(FileUtils.NormalizePath(file)))
                {
                    AddFile(client, logger, wcroot, file);
                }
            }

            foreach (string subDir in Directory.GetDirectories(dir))
            {
                if (!Client.IsSVNAdmDir(FileUtils.GetFileName(subDir)))
                {
                    AddRecursivelyUsingFilter(client, logger, wcroot, subDir, filesToAdd);
                }
            }
        }

        /// <summary>
        /// Adds a project: its folder with the project ignores, then the project file and the
        /// files of the project that lie in the working copy.
        /// </summary>
        public static void DoAddProject(string projectFileName, string[] files, string[] ignores, string wcRootDir, ILogger logger)
        {
            using (Client client = new Client())
            {
                string projectDir = FileUtils.GetProjectDirectory(projectFileName);
                if (FileUtils.IsPathDescendant(wcRootDir, projectDir))
                {
                    EnsureDirAddedWithIgnores(client, wcRootDir, projectDir, ignores);
                }

                List<string> all = new List<string>();
                all.Add(projectFileName);
                if (files != null)
                {
                    all.AddRange(files);
                }

                foreach (string file in all)
                {
                    if (!FileUtils.IsPathDescendant(wcRootDir, file))
                    {
                        logger.LogOutput(FileOpPrompts.NotAddedBecauseOutOfWcSimple(file));
                        continue;
                    }
                    if (File.Exists(file))
                    {
                        AddFile(client, logger, wcRootDir, FileNameCaseResolver.CorrectPath(file));
                    }
                }
            }
        }

        private static void AddFile(Client client, ILogger logger, string wcroot, string file)
        {
            try
            {
                if (client.IsVersionedPath(file) || client.IsIgnoredPath(file))
                {
                    return;
                }
                AddWithParents(client, wcroot, file);
            }
            catch (Exception ex)
            {
                logger.LogOutput(FileOpPrompts.NotAdded(file, ExceptionMessageRetriever.GetMessage(ex)));
            }
        }

        /// <summary>
        /// Adds the path without its content after its unversioned parents; false when the path
        /// has no versioned parent in the working copy or lies in an administrative folder.
        /// </summary>
        private static bool AddWithParents(Client client, string wcroot, string path)
        {
            string[] parents = GetUnversionedParents(client, wcroot, path);
            if (parents == null)
            {
                return false;
            }

            foreach (string parent in parents)
            {
                if (Client.IsSVNAdmDir(FileUtils.GetFileName(parent)))
                {
                    return false;
                }
            }

            foreach (string parent in parents)
            {
                client.AddNode(parent, false, false);
            }
            client.AddNode(path, false, false);
            return true;
        }
    }
}
