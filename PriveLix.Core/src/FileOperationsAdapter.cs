/*
 * Turns Visual Studio item and project events into message objects and passes each one to the
 * subscribers of ProcessMessage. Connect records the calling thread and subscribes the handlers to
 * the IVisualStudio events, and Disconnect removes the same set. Query handlers copy nodes into a
 * message, fire it, and copy the overall result back into the event arguments, along with per-node
 * results for add and rename, so subscribers can veto the operation. Handlers taking an isBegin
 * flag emit a Begin or End message for the two halves of one operation.
 */
using System;
using System.IO;

using PriveLix.Utils;
using PriveLix.VS.Interface;
using System.Threading;

namespace PriveLix.Core
{
	public class FileOperationsAdapter
	{
		/// <summary>
		/// Subscriber list; the add and remove accessors swap it with compare-and-exchange and
		/// retry if another thread changed it in between, so concurrent subscriptions are not lost.
		/// </summary>
		ProcessMessageDelegate processMessage;
		readonly IVisualStudio visualStudio;
		/// <summary>
		/// Thread that called Connect; FireProcessMessage logs an error when a message is raised
		/// from any other thread.
		/// </summary>
		Thread primaryThread;

		public event ProcessMessageDelegate ProcessMessage
		{
			add
			{
				while (true)
				{
					ProcessMessageDelegate oldValue = processMessage;
					ProcessMessageDelegate newValue = (ProcessMessageDelegate) System.Delegate.Combine(oldValue, value);
					if ((ProcessMessageDelegate)System.Threading.Interlocked.CompareExchange(ref processMessage, newValue, oldValue) == oldValue)
						break;
				}
			}
			remove
			{
				while (true)
				{
					ProcessMessageDelegate oldValue = processMessage;
					ProcessMessageDelegate newValue = (ProcessMessageDelegate) System.Delegate.Remove(oldValue, value);
					if ((ProcessMessageDelegate)System.Threading.Interlocked.CompareExchange(ref processMessage, newValue, oldValue) == oldValue)
						break;
				}
			}
		}

		public FileOperationsAdapter(IVisualStudio visualStudio)
		{
			this.visualStudio = visualStudio;
		}

		/// <summary>
		/// Must run on the thread that will raise the events, because that thread is recorded as
		/// the only valid one for messages.
		/// </summary>
		public void Connect()
		{
			primaryThread = Thread.CurrentThread;

			visualStudio.NodesAdded += AfterAdd;
			visualStudio.QueryAddNodes += QueryAdd;

			visualStudio.NodesRenamed += AfterRename;
			visualStudio.QueryRenameNodes += QueryRename;

			visualStudio.NodesRemoved += AfterRemove;
			visualStudio.QueryRemoveNodes += QueryRemove;

			visualStudio.AddItem += Add;

			visualStudio.DeleteItemBegin += RemoveBegin;
			visualStudio.DeleteItemEnd += RemoveEnd;

			visualStudio.ProjectOpened += AfterProjectOpened;

			visualStudio.CreateProject += CreateProject;

			visualStudio.BeginProjectWalk += BeginProjectWalk;
			visualStudio.EndProjectWalk += EndProjectWalk;

			visualStudio.Drop += Drop;
			visualStudio.BeforeDrop += BeforeDrop;
			visualStudio.DropNotify += DropNotify;

			visualStudio.SetProperty += SetProperty;

			visualStudio.Cut += Cut;
			visualStudio.Copy += Copy;
			visualStudio.Paste += Paste;
			visualStudio.ExecCommand += ExecCommand;

			visualStudio.SaveItem += SaveItem;
		}

		/// <summary>
		/// Unsubscribes the same handlers Connect added, so the two lists must be kept in step when
		/// an event is added.
		/// </summary>
		public void Disconnect()
		{
			visualStudio.NodesAdded -= AfterAdd;
			visualStudio.QueryAddNodes -= QueryAdd;

			visualStudio.NodesRenamed -= AfterRename;
			visualStudio.QueryRenameNodes -= QueryRename;

			visualStudio.NodesRemoved -= AfterRemove;
			visualStudio.QueryRemoveNodes -= QueryRemove;

			visualStudio.AddItem -= Add;

			visualStudio.DeleteItemBegin -= RemoveBegin;
			visualStudio.DeleteItemEnd -= RemoveEnd;

			visualStudio.ProjectOpened -= AfterProjectOpened;

			visualStudio.CreateProject -= CreateProject;

			visualStudio.BeginProjectWalk -= BeginProjectWalk;
			visualStudio.EndProjectWalk -= EndProjectWalk;

			visualStudio.Drop -= Drop;
			visualStudio.BeforeDrop -= BeforeDrop;
			visualStudio.DropNotify -= DropNotify;

			visualStudio.SetProperty -= SetProperty;

			visualStudio.Cut -= Cut;
			visualStudio.Copy -= Copy;
			visualStudio.Paste -= Paste;
			visualStudio.ExecCommand -= ExecCommand;

			visualStudio.SaveItem -= SaveItem;
		}

		// AddItem
		void Add(object sender, AddItemEventArgs e, bool isBegin)
		{
			// The flag on both messages is true only for AddNewItem, letting subscribers tell that
			// case from other add types.
			if (isBegin)
			{
				BeginAddMessage msg = new BeginAddMessage(e.addType == AddType.AddNewItem);
				FireProcessMessage(msg);
			}
			else
			{
				EndAddMessage msg = new EndAddMessage(e.addType == AddType.AddNewItem);
				FireProcessMessage(msg);
			}
		}

		void QueryAdd(object sender, QueryAddNodesEventArgs e)
		{
			// Nodes are copied into NodeWithResult objects whose results subscribers may set while
			// handling the message.
			int count = e.nodes.Length;
			NodeWithResult[] nodes = new NodeWithResult[count];
			for (int i = 0; i < count; i++)
				nodes[i] = new NodeWithResult(e.nodes[i].name, e.nodes[i].isDir);

			QueryAddMessage msg = new QueryAddMessage(nodes);
			FireProcessMessage(msg);

			// Results are copied back by index, relying on the message keeping the nodes in the
			// same order as the event.
			for (int i = 0; i < count; i++)
				e.nodes[i].result = msg.Nodes[i].Result;

			// A false overall result is applied to all nodes through SetAllResult.
			if (!msg.Result)
				e.SetAllResult(false);
		}

		void AfterAdd(object sender, NodesAddedEventArgs e)
		{
			Node[] nodes = new Node[e.nodes.Length];
			for (int i = 0; i < nodes.Length; i++)
				nodes[i] = new Node(e.nodes[i].name, e.nodes[i].isDir);

			AfterAddMessage msg = new AfterAddMessage(nodes);
			FireProcessMessage(msg);
		}

		// RenameItem / ItemRenamed

		void QueryRename(object sender, QueryRenameNodesEventArgs e)
		{
			NodePairWithResult[] nodes = new NodePairWithResult[e.nodes.Length];
			for (int index = 0; index < e.nodes.Length; index++)
				nodes[index] = new NodePairWithResult(e.nodes[index].oldName, e.nodes[index].newName, e.nodes[index].isDir);

			QueryRenameMessage msg = new QueryRenameMessage(nodes);
			FireProcessMessage(msg);

			// As in QueryAdd, per-node results are copied back by index before a false overall
			// result is applied.
			for (int index = 0; index < e.nodes.Length; index++)
				e.nodes[index].result = msg.Nodes[index].Result;

			if (!msg.Result)
				e.SetAllResult(false);
		}

		void AfterRename(object sender, NodesRenamedEventArgs e)
		{
			NodePair[] nodes = new NodePair[e.nodes.Length];
			for (int i = 0; i < nodes.Length; i++)
				nodes[i] = new NodePair(e.nodes[i].oldName, e.nodes[i].newName, e.nodes[i].isDir);

			AfterRenameMessage msg = new AfterRenameMessage(nodes);
			FireProcessMessage(msg);
		}

		// RemoveItem
		void QueryRemove(object sender, QueryRemoveNodesEventArgs e)
		{
			NodeWithResult[] nodes = new NodeWithResult[e.nodes.Length];
			for (int i = 0; i < nodes.Length; i++)
				nodes[i] = new NodeWithResult(e.nodes[i].name, e.nodes[i].isDir);

			QueryRemoveMessage msg = new QueryRemoveMessage(nodes);
			FireProcessMessage(msg);

			// Only the overall result is passed back here; per-node results set by subscribers are
			// not copied into the event arguments.
			if (!msg.Result)
				e.SetAllResult(false);
		}

		void AfterRemove(object sender, NodesRemovedEventArgs e)
		{
			Node[] nodes = new Node[e.nodes.Length];
			for (int i = 0; i < nodes.Length; i++)
				nodes[i] = new Node(e.nodes[i].name, e.nodes[i].isDir);

			AfterRemoveMessage msg = new AfterRemoveMessage(nodes);
			FireProcessMessage(msg);
		}

		// DeleteItem

		void RemoveBegin(object sender, RemoveItemsEventArgs e)
		{
			// Each node keeps its path, directory flag and membership flag; delFromStorage travels
			// with them in the begin message.
			NodeWithMember[] nodes = new NodeWithMember[e.nodes.Length];
			for (int i = 0; i < nodes.Length; i++)
				nodes[i] = new NodeWithMember(e.nodes[i].Path, e.nodes[i].IsDir, e.nodes[i].IsMember);

			BeginRemoveMessage msg = new BeginRemoveMessage(e.delFromStorage, nodes);
			FireProcessMessage(msg);
		}

		/// <summary>
		/// Carries no data, so subscribers must pair it with the preceding BeginRemoveMessage
		/// themselves.
		/// </summary>
		void RemoveEnd(object sender)
		{
			EndRemoveMessage msg = new EndRemoveMessage();
			FireProcessMessage(msg);
		}

		// Drop
		void Drop(string[] items, uint keyState, uint itemId, bool isBegin)
		{
			// Begin and end messages carry the same item list and key state, bracketing the drop.
			if (isBegin)
			{
				BeginDropMessage msg = new BeginDropMessage(items, keyState);
				FireProcessMessage(msg);
			}
			else
			{
				EndDropMessage msg = new EndDropMessage(items, keyState);
				FireProcessMessage(msg);
			}
		}

		void BeforeDrop(string[] items, uint effect)
		{
			BeforeDropMessage msg = new BeforeDropMessage(items, effect);
			FireProcessMessage(msg);
		}

		void DropNotify(bool dropped, uint effects, bool isBegin)
		{
			if (isBegin)
			{
				BeginDropNotifyMessage msg = new BeginDropNotifyMessage(dropped, effects);
				FireProcessMessage(msg);
			}
			else
			{
				EndDropNotifyMessage msg = new EndDropNotifyMessage(dropped, effects);
				FireProcessMessage(msg);
			}
		}

		// SetProperty
		void SetProperty(string targetPath, uint itemid, ItemPropertyType propertyType, bool isBegin)
		{
			// itemid is not passed on; subscribers see only the target path and property type.
			if (isBegin)
			{
				BeginSetPropertyMessage msg = new BeginSetPropertyMessage(targetPath, propertyType);
				FireProcessMessage(msg);
			}
			else
			{
				EndSetPropertyMessage msg = new EndSetPropertyMessage(targetPath, propertyType);
				FireProcessMessage(msg);
			}
		}

		// Cut
		void Cut(string[] items)
		{
			CutMessage msg = new CutMessage(items);
			FireProcessMessage(msg);
		}

		// Copy
		void Copy(string[] items)
		{
			CopyMessage msg = new CopyMessage(items);
			FireProcessMessage(msg);
		}

		// Paste
		void Paste(string[] items, uint effects)
		{
			// Paste messages also carry the effects value; Cut and Copy carry only the item paths.
			PasteMessage msg = new PasteMessage(items, effects);
			FireProcessMessage(msg);
		}

		// ExecCommand
		void ExecCommand(string targetPath, CommandType commandType, uint nCmdexecopt, bool isBegin)
		{
			// nCmdexecopt is forwarded unchanged in both halves.
			if (isBegin)
			{
				BeginExecCommandMessage msg = new BeginExecCommandMessage(targetPath, commandType, nCmdexecopt);
				FireProcessMessage(msg);
			}
			else
			{
				EndExecCommandMessage msg = new EndExecCommandMessage(targetPath, commandType, nCmdexecopt);
				FireProcessMessage(msg);
			}
		}

		void FireProcessMessage(IMessage message)
		{
			// The check only logs; the message is still delivered to subscribers from the wrong
			// thread.
			if (Thread.CurrentThread != primaryThread)
			{
				Log.Error("Processing message '{0}' from invalid thread.", message.ToString());
			}

			// Subscribers run synchronously, so query handlers see their results as soon as this
			// call returns.
			if (processMessage != null) processMessage(message);
		}

		// ProjectOpened
		void AfterProjectOpened(bool added, ProjectInfo projectInfo)
		{
			// Project file name, files, special files and type GUID are copied from projectInfo
			// into the message.
			AfterProjectOpenedMessage msg = new AfterProjectOpenedMessage(
				added,
				projectInfo.ProjectFileName,
				projectInfo.Files,
				projectInfo.SccSpecialFiles,
				projectInfo.TypeGUID
				);

			FireProcessMessage(msg);
		}

		// CreateItem
		void CreateProject(string path, bool notInSolutionExplorer)
		{
			CreateProjectMessage msg = new CreateProjectMessage(path, notInSolutionExplorer);
			FireProcessMessage(msg);
		}

		// ProjectWalk
		void BeginProjectWalk()
		{
			// Begin and end project-walk messages carry no data and bracket the walk.
			BeginProjectWalkMessage msg = new BeginProjectWalkMessage();
			FireProcessMessage(msg);
		}

		void EndProjectWalk()
		{
			EndProjectWalkMessage msg = new EndProjectWalkMessage();
			FireProcessMessage(msg);
		}

		// Save
		void SaveItem(string[] items, bool isSaveAs, bool canceled, bool isBegin)
		{
			// The canceled flag goes only with the end message; the begin message carries just the
			// items and the Save As flag.
			if (isBegin)
			{
				BeginSaveItemMessage msg = new BeginSaveItemMessage(items, isSaveAs);
				FireProcessMessage(msg);
			}
			else
			{
				EndSaveItemMessage msg = new EndSaveItemMessage(items, isSaveAs, canceled);
				FireProcessMessage(msg);
			}
		}

	}
}
