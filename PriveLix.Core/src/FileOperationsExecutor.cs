/*
 * Carries the file operations of Visual Studio over to the working copy: added items are added to
 * Subversion, renamed items are moved, copied items are copied (or added), removed items are
 * deleted, and a project added to the solution is added with its ignore patterns. Only paths in the
 * working copy set by SetWorkingCopyRoot are touched. Visual Studio has already done the operation
 * on disk when the After* calls come, so a rename is undone on disk for the moment of the move, and
 * a copy keeps the new content of its target. Failures are written to the Output pane and do not
 * stop the other items.
 */
using System;
using System.IO;
using ManagedSVN;
using PriveLix.Utils;

namespace PriveLix.Core
{
    public class FileOperationsExecutor : IFileOperationsExecutor
    {
        private readonly ILogger logger;
        private readonly IIgnoresProvider ignoresProvider;
        private string wcroot;

        public FileOperationsExecutor(ILogger logger, IIgnoresProvider ignoresProvider)
        {
            this.logger = logger;
            this.ignoresProvider = ignoresProvider;
        }

        public void SetWorkingCopyRoot(string wcroot)
        {
            this.wcroot = wcroot;
        }

        private bool IsInWorkingCopy(string path)
        {
            return this.wcroot != null && path != null && FileUtils.IsPathDescendant(this.wcroot, path);
        }

        /// <summary>
        /// Items named like the administrative folder cannot be added to the project.
        /// </summary>
        public bool QueryAdd(params NodeWithResult[] nodes)
        {
            bool result = true;
            foreach (NodeWithResult node in nodes)
            {
                if (IsInWorkingCopy(node.Path) && Client.IsSVNAdmDir(FileUtils.GetFileName(node.Path)))
                {
                    node.Result = false;
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Adds each new item (without content) and the unversioned folders above it, unless
        /// Subversion ignores it or no folder above it is versioned.
        /// </summary>
        public void AfterAdd(params Node[] nodes)
        {
            using (Client client = new Client())
            {
                foreach (Node node in nodes)
                {
                    if (!IsInWorkingCopy(node.Path))
                    {
                        continue;
                    }
                    string path = FileNameCaseResolver.CorrectPath(node.Path);
                    try
                    {
                        if (client.IsVersionedPath(path) || client.IsIgnoredPath(path))
                        {
                            continue;
                        }
                        AddWithParents(client, path, false);
                    }
                    catch (Exception ex)
                    {
                        this.logger.LogOutput(FileOpPrompts.NotAdded(path, ExceptionMessageRetriever.GetMessage(ex)));
                    }
                }
            }
        }

        /// <summary>
        /// A versioned item may be renamed only when Subversion can move it; the first refusal
        /// refuses the whole rename.
        /// </summary>
        public bool QueryRename(params NodePairWithResult[] nodePairs)
        {
            using (Client client = new Client())
            {
                foreach (NodePairWithResult pair in nodePairs)
                {
                    if (!IsInWorkingCopy(pair.Source) || !client.IsVersionedPath(pair.Source))
                    {
                        continue;
                    }
                    string reason = string.Empty;
                    pair.Result = pair.IsDir
                        ? client.CanRenameDir(pair.Source, pair.Destination, ref reason)
                        : client.CanRenameFile(pair.Source, pair.Destination, ref reason);
                    if (!pair.Result)
                    {
                        this.logger.LogOutput(FileOpPrompts.NotRenamed(pair.Source, pair.Destination, reason));
                        return false;
                    }
                }
            }
            return true;
        }

        public void AfterRename(params NodePair[] nodePairs)
        {
            using (Client client = new Client())
            {
                foreach (NodePair pair in nodePairs)
                {
                    try
                    {
                        Rename(client, pair);
                    }
                    catch (Exception ex)
                    {
                        this.logger.LogOutput(FileOpPrompts.NotRenamed(pair.Source, pair.Destination, ExceptionMessageRetriever.GetMessage(ex)));
                    }
                }
            }
        }

        /// <summary>
        /// A versioned item that moves inside the working copy is put back in place and moved by
        /// Subversion; an item that comes in from outside or from an unversioned place is added.
        /// </summary>
        private void Rename(Client client, NodePair pair)
        {
            if (!IsInWorkingCopy(pair.Destination))
            {
                return;
            }
            string destination = FileNameCaseResolver.CorrectPath(pair.Destination);

            if (!IsInWorkingCopy(pair.Source) || !client.IsVersionedPath(pair.Source))
            {
                if (!client.IsVersionedPath(destination) && !client.IsIgnoredPath(destination))
                {
                    AddWithParents(client, destination, pair.IsDir);
                }
                return;
            }

            bool movedBack = false;
            if (!FileUtils.EntryExists(pair.Source) && FileUtils.EntryExists(destination))
            {
                MoveOnDisk(destination, pair.Source, pair.IsDir);
                movedBack = true;
            }
            try
            {
                AddParents(client, destination);
                client.RenameNode(pair.Source, destination);
            }
            catch
            {
                if (movedBack && !FileUtils.EntryExists(destination))
                {
                    MoveOnDisk(pair.Source, destination, pair.IsDir);
                }
                throw;
            }
        }

        public bool QueryCopy(params NodePairWithResult[] nodePairs)
        {
            return true;
        }

        /// <summary>
        /// A copied versioned file keeps its history: the copy is made by Subversion and then gets
        /// the content Visual Studio wrote. Folders and unversioned sources are added.
        /// </summary>
        public void AfterCopy(params NodePair[] nodePairs)
        {
            using (Client client = new Client())
            {
                foreach (NodePair pair in nodePairs)
                {
                    if (!IsInWorkingCopy(pair.Destination))
                    {
                        continue;
                    }
                    string destination = FileNameCaseResolver.CorrectPath(pair.Destination);
                    try
                    {
                        if (client.IsVersionedPath(destination) || client.IsIgnoredPath(destination))
                        {
                            continue;
                        }
                        if (!pair.IsDir && IsInWorkingCopy(pair.Source) && client.IsVersionedPath(pair.Source))
                        {
                            CopyFile(client, pair.Source, destination);
                        }
                        else
                        {
                            AddWithParents(client, destination, pair.IsDir);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.logger.LogOutput(FileOpPrompts.NotCopied(pair.Source, destination, ExceptionMessageRetriever.GetMessage(ex)));
                    }
                }
            }
        }

        private void CopyFile(Client client, string source, string destination)
        {
            AddParents(client, destination);
            string saved = null;
            if (File.Exists(destination))
            {
                saved = Path.GetTempFileName();
                File.Copy(destination, saved, true);
                File.Delete(destination);
            }
            try
            {
                client.CopyNode(source, destination);
            }
            finally
            {
                if (saved != null)
                {
                    File.Copy(saved, destination, true);
                    File.Delete(saved);
                }
            }
        }

        public bool QueryRemove(params NodeWithResult[] nodePairs)
        {
            return true;
        }

        /// <summary>
        /// The removing states put the removed items back on disk before this call: versioned ones
        /// are deleted by Subversion, the rest only from disk.
        /// </summary>
        public void Remove(params Node[] nodes)
        {
            using (Client client = new Client())
            {
                foreach (Node node in nodes)
                {
                    try
                    {
                        if (IsInWorkingCopy(node.Path) && client.IsVersionedPath(node.Path))
                        {
                            client.DeleteNode(node.Path);
                        }
                        DeleteFromDisk(node.Path);
                    }
                    catch (Exception ex)
                    {
                        this.logger.LogOutput(FileOpPrompts.NotRemoved(node.Path, ExceptionMessageRetriever.GetMessage(ex)));
                    }
                }
            }
        }

        public void AfterProjectAdded(string projectFileName, string[] projectFiles, string[] sccSpecialFiles, Guid projectType)
        {
            if (!IsInWorkingCopy(projectFileName))
            {
                return;
            }

            string[] files = projectFiles ?? new string[0];
            if (sccSpecialFiles != null && sccSpecialFiles.Length > 0)
            {
                string[] all = new string[files.Length + sccSpecialFiles.Length];
                files.CopyTo(all, 0);
                sccSpecialFiles.CopyTo(all, files.Length);
                files = all;
            }

            FileOpHelper.DoAddProject(projectFileName, files, this.ignoresProvider.GetProjectIgnores(projectType),
                this.wcroot, this.logger);
        }

        private void AddParents(Client client, string path)
        {
            string[] parents = FileOpHelper.GetUnversionedParents(client, this.wcroot, path);
            if (parents == null)
            {
                throw new InvalidOperationException(string.Format("No folder above '{0}' is under version control.", path));
            }
            foreach (string parent in parents)
            {
                client.AddNode(parent, false, false);
            }
        }

        private void AddWithParents(Client client, string path, bool recursive)
        {
            if (FileOpHelper.GetUnversionedParents(client, this.wcroot, path) == null)
            {
                return;
            }
            AddParents(client, path);
            client.AddNode(path, recursive, false);
        }

        private static void MoveOnDisk(string source, string destination, bool isDir)
        {
            if (isDir)
            {
                Directory.Move(source, destination);
            }
            else
            {
                File.Move(source, destination);
            }
        }

        private static void DeleteFromDisk(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            else if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
