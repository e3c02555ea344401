/*
 * Records which files and directories of a working copy were created or deleted between two points
 * in time. The constructor takes an in-memory tree of the root, skipping every ".svn" directory.
 * Each LogChanges call compares that tree with the disk, raises one event per difference, and then
 * replaces the tree with a fresh one, so each call reports changes since the previous call.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

using ManagedSVN;

using PriveLix.Utils;

namespace PriveLix.Core
{
	/// <summary>
	/// A node of that tree: a full path, whether it is a directory, and its children in the order
	/// they were added.
	/// </summary>
	public class FileSystemSnapshot
	{
		private string path;
		private bool isDir;
		private List<FileSystemSnapshot> childs = new List<FileSystemSnapshot>();

		public FileSystemSnapshot(string path, bool isDir)
		{
			this.path = path;
			this.isDir = isDir;
		}

		public string Path
		{
			get { return path; }
		}

		public bool IsDir
		{
			get { return isDir; }
		}

		public FileSystemSnapshot[] Childs
		{
			// Returns a copy of the child list as a new array.
			get { return childs.ToArray(); }
		}

		public void AddChild(FileSystemSnapshot child)
		{
			childs.Add(child);
		}

		/// <summary>
		/// Searches this node and everything below it, depth first, for an exact string match on
		/// the full path.
		/// </summary>
		public bool ContainsPath(string name)
		{
			if (Path == name)
				return true;

			foreach (FileSystemSnapshot child in childs) {

				if (child.ContainsPath(name))
					return true;

			}

			return false;
		}
	}

	public class WorkingCopyRecorder
	{

		private IWcRootControl wcRootControl;

		public WorkingCopyRecorder(IWcRootControl wcRootControl)
		{
			this.wcRootControl = wcRootControl;
			this.snapshot = CreateSnapshot(GetWCRoot());
		}

		private string GetWCRoot()
		{
			return wcRootControl.GetWCRootDirectory();
		}

		private FileSystemSnapshot CreateSnapshot(string root)
		{
			FileSystemSnapshot snapshot = new FileSystemSnapshot(root, true);

			DirectoryInfo rootInfo = new DirectoryInfo(root);
			foreach (FileInfo info in rootInfo.GetFiles()) {

				snapshot.AddChild(new FileSystemSnapshot(info.FullName, false));

			}

			foreach (DirectoryInfo info in rootInfo.GetDirectories()) {

				// Subversion's administrative directories are left out of the tree, and
				// LogCreatedItems skips them too.
				if (info.Name == ".svn")
					continue;

				snapshot.AddChild(CreateSnapshot(info.FullName));

			}

			return snapshot;
		}

		public void LogChanges()
		{

			LogDeletedItems(snapshot);
			LogCreatedItems(GetWCRoot());

			this.snapshot = CreateSnapshot(GetWCRoot());
		}

		private void LogDeletedItems(FileSystemSnapshot root)
		{
			// A directory that is gone is reported once and its contents are not visited, so its
			// files get no deletion events of their own.
			if (!Directory.Exists(root.Path)) {
				FireLogDirectoryDeletion(root.Path);
				return;
			}

			foreach (FileSystemSnapshot snapshot in root.Childs) {

				if (snapshot.IsDir) {

					LogDeletedItems(snapshot);

				}
				else {

					if (!File.Exists(snapshot.Path))
						FireLogFileDeletion(snapshot.Path);

				}
			}
		}

		private void LogCreatedItems(string root)
		{
			// Every path is looked up in the whole old tree. A new directory is reported and then
			// recursed into, so, unlike deletions, each file and subdirectory inside it is
			// reported as created too.
			if (!this.snapshot.ContainsPath(root)) {
				FireLogDirectoryCreation(root);
			}

			DirectoryInfo info = new DirectoryInfo(root);

			foreach (FileInfo file in info.GetFiles()) {

				if (!this.snapshot.ContainsPath(file.FullName))
					FireLogFileCreation(file.FullName);

			}

			foreach (DirectoryInfo directory in info.GetDirectories()) {

				if (directory.Name == ".svn")
					continue;

				LogCreatedItems(directory.FullName);

			}
		}

		/// <summary>
		/// The tree both log passes compare against; it is set in the constructor and replaced at
		/// the end of each LogChanges.
		/// </summary>
		private FileSystemSnapshot snapshot;

		public delegate void PathLogger(string path);

		public event PathLogger LogDirectoryDeletion;
		public event PathLogger LogFileDeletion;
		public event PathLogger LogDirectoryCreation;
		public event PathLogger LogFileCreation;

		private void FireLogDirectoryDeletion(string path)
		{
			if (LogDirectoryDeletion != null)
				LogDirectoryDeletion(path);
		}

		private void FireLogFileDeletion(string path)
		{
			if (LogFileDeletion != null)
				LogFileDeletion(path);
		}

		private void FireLogDirectoryCreation(string path)
		{
			if (LogDirectoryCreation != null)
				LogDirectoryCreation(path);
		}

		private void FireLogFileCreation(string path)
		{
			if (LogFileCreation != null)
				LogFileCreation(path);
		}
	}

}
