/*
 * Tracks a paste as a stream of file-operation messages and, once the paste command ends, turns
 * pasted-and-added items into version-control copies. Paste records the source paths and AfterAdd
 * collects the destination paths. An approved QueryRemove backs up each node once, and AfterRemove
 * notes removals whose path no longer exists. The end-of-paste message processes the collected
 * data and returns the controller to its initial state. Disposing releases the backup set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	public class PastingState : AsyncProcGroup, IDisposable
	{
		private string[] pasted;
		private readonly List<string> added = new List<string>();
		private readonly List<string> removed = new List<string>();
		private readonly BackupSet backupSet = new BackupSet();

		public PastingState(FileOperationsController context)
			: base(context)
		{
		}

		public void Dispose()
		{
			backupSet.Dispose();
		}

		public override void ProcessMessage(IFileOpMessageProxy msg)
		{
			if (msg.EndExecCommand != null && msg.EndExecCommand.Command == CommandType.Paste)
			{
				ProcessPastedEntries();
				Context.ToInitialState();
			}
			else if (msg.Paste != null)
			{
				pasted = msg.Paste.Items;
			}
			else if (msg.QueryAdd != null)
			{
				ProcessQueryAdd(msg.QueryAdd);
			}
			else if (msg.AfterAdd != null)
			{
				foreach (var node in msg.AfterAdd.Nodes)
					added.Add(node.Path);
			}
			else if (msg.QueryRemove != null)
			{
				ProcessQueryRemove(msg.QueryRemove);
				if (msg.QueryRemove.Result)
				{
					foreach (var node in msg.QueryRemove.Nodes)
					{
						if (!backupSet.Contains(node.Path))
							backupSet.Backup(node.Path);
					}
				}
			}
			else if (msg.QueryRename != null)
			{
				ProcessQueryRename(msg.QueryRename);
			}
			else if (msg.AfterRename != null)
			{
				ProcessAfterRename(msg.AfterRename);
			}
			else if (msg.AfterRemove != null)
			{
				foreach (var node in msg.AfterRemove.Nodes)
				{
					if (!FileUtils.EntryExists(node.Path))
						removed.Add(node.Path);
				}
			}
		}

		private void ProcessPastedEntries()
		{
			if (added.Count == 0)
				return;
			
			if (pasted == null)
			{
				foreach (var path in added)
				{
					Context.Logger.LogOutput(FileOpPrompts.NotAddedBecauseDataObjectFormatUnknown(path));
				}
				Context.Logger.ShowMessage(FileOpPrompts.NotAddedAfterPaste());
				return;
			}

			var matchedPaths = PathsMatcher.Match(pasted, added.ToArray());

			// If any pasted source has no match among the added paths, nothing is copied.
			if (pasted.Length != matchedPaths.Count)
				return;

			foreach (var source in pasted)
			{
				var vsPath = (string)matchedPaths[source];

				// A source that matches its own destination is skipped, since there is no copy to
				// record.
				if (FileUtils.ArePathsEqual(source, vsPath))
					continue;

				var corrected = FileNameCaseResolver.CorrectPath(vsPath);
			    var removalFlag = this.IsRemoved(source);
                // A source removed during the paste is restored from its backup before the copy,
                // and is then removed through the executor afterwards.
                if (removalFlag)
				{
					backupSet.Restore(source);
				}
				Context.Executor.AfterCopy(new[] {new NodePair(source, corrected, Directory.Exists(source))});
                if (removalFlag)
				{
					Context.Executor.Remove(new[] { new Node(source, Directory.Exists(source)) });
				}
			}
		}

        /// <summary>
        /// Linear search of the removed paths, compared with path equality rather than plain string
        /// equality.
        /// </summary>
        private bool IsRemoved(string source)
        {
            foreach (string path in this.removed)
            {
                if (FileUtils.ArePathsEqual(source, path))
                {
                    return true;
                }
            }

            return false;
        }
    } // class PastingState
}
