using System.Collections;
using System.Collections.Generic;
using PriveLix.Utils;

namespace PriveLix.Core
{
	public sealed class RemovingStateHelper : System.IDisposable
	{
		private readonly PriveLix.Core.BackupSet backupSet;
		private readonly List<PriveLix.Core.Node> nodes= new List<PriveLix.Core.Node>();
		private readonly Hashtable pathsNonExisting= new CaseInsensitiveHashtable();

		public RemovingStateHelper(IOptionsAccessor optionsAccessor)
		{
			this.backupSet= new PriveLix.Core.BackupSet();
		}

		public void Dispose()
		{
			this.backupSet.Dispose();
		}

		public void AddNodes(PriveLix.Core.Node[] nodes)
		{
			foreach(PriveLix.Core.Node node in nodes)
			{
				string path= PriveLix.Utils.FileUtils.NormalizePath(node.Path);
				if (PriveLix.Utils.FileUtils.EntryExists(path))
				{
					// Entry exists; we store it in backup set, immediately.
					if (!this.backupSet.Contains(path))
						this.backupSet.Backup(path);
				}
				else
				{
					// Entry does NOT exists; store it in exclusion list.
					this.pathsNonExisting[path]= null;
				}

				this.nodes.Add(node);
			}
		}

		public void DoRemove(PriveLix.Core.IFileOperationsExecutor executor)
		{
			System.Collections.Generic.List<PriveLix.Core.Node> removeList= new System.Collections.Generic.List<PriveLix.Core.Node>(this.nodes.Count);

			foreach(PriveLix.Core.Node node in this.nodes)
			{
				string path= PriveLix.Utils.FileUtils.NormalizePath(node.Path);
				if (!this.pathsNonExisting.ContainsKey(path) && !PriveLix.Utils.FileUtils.EntryExists(path) && this.backupSet.Contains(path))
				{
					// Entry exists in shelve, and not exists on disk.
					// Restore entry from shelve and process it.
					this.backupSet.Restore(path);
					removeList.Add(node);
				}
			}

			if (removeList.Count > 0)
			{
				executor.Remove(removeList.ToArray());
			}
		}
	}
}
