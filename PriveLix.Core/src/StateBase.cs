/*
 * Handles file operation messages for version control. StateBase wraps each raw message in a proxy
 * and hands it to a virtual handler that ignores it unless a subclass overrides it. Its helpers pass add, rename, copy and remove queries
 * to Context.Executor and store the answer on the message.
 */
using System.Windows.Forms;
using PriveLix.VS.Interface;
using PriveLix.Utils;
using PriveLix.UI;
using PriveLix;
using PriveLix.TSVN;
using ManagedSVN;

namespace PriveLix.Core {
    public abstract class StateBase : IFileOperationsController {
        protected StateBase(FileOperationsController context) {
            Context = context;
        }

        public FileOperationsController Context { get; private set; }

        public void ProcessMessage(IMessage message) {
            ProcessMessage(new FileOpMessageProxy(message));
        }

        public virtual void ProcessMessage(IFileOpMessageProxy msg) {
        }

        /// <summary>
        /// Unlike the other query helpers, this returns the executor's answer instead of storing it
        /// on a message.
        /// </summary>
        protected bool ProcessQueryCopy(params NodePairWithResult[] nodes) {
            return Context.Executor.QueryCopy(nodes);
        }

        protected void ProcessQueryAdd(QueryAddMessage qam) {
            qam.Result = Context.Executor.QueryAdd(qam.Nodes);
        }

        protected void ProcessQueryRename(QueryRenameMessage qrn) {
            qrn.Result = Context.Executor.QueryRename(qrn.Nodes);
        }

        /// <summary>
        /// Only the nodes that GetRoots keeps, keyed by source path, are sent on after a rename.
        /// </summary>
        protected void ProcessAfterRename(AfterRenameMessage arm) {
            Context.Executor.AfterRename(GetRoots(arm.Nodes));
        }

        protected void ProcessQueryRemove(QueryRemoveMessage qrm) {
            qrm.Result = Context.Executor.QueryRemove(qrm.Nodes);
        }

        protected void ProcessQueryRemoveEx(QueryRemoveExMessage qrm) {
            NodeWithResult[] nodes = new NodeWithResult[qrm.Nodes.Length];
            for (int i = 0; i < nodes.Length; i++)
                nodes[i] = new NodeWithResult(qrm.Nodes[i].name, qrm.Nodes[i].properties.IsDir);
            qrm.Result = Context.Executor.QueryRemove(nodes);
        }

        static string GetNodePairSourcePath(NodePair item) {
            return item.Source;
        }

        static NodePair[] GetRoots(NodePair[] nodes) {
            PathWoodT<NodePair> wood = new PathWoodT<NodePair>(GetNodePairSourcePath);
            foreach (NodePair node in nodes) {
                wood.Include(node);
            }
            return wood.GetWoodRoots();
        }

        /// <summary>
        /// A begin or end is matched when the message is a remove, drop, drop notify, a Name
        /// property set, or a Paste command. The two methods check the same kinds, so the begin and
        /// end tests line up.
        /// </summary>
        protected static bool IsEndAsyncProcMessage(IFileOpMessageProxy msg) {
            if (msg.EndRemove != null || msg.EndDrop != null || msg.EndDropNotify != null) {
                return true;
            }
            if (msg.EndSetProperty != null && msg.EndSetProperty.PropertyType == ItemPropertyType.Name) {
                return true;
            }
            return msg.EndExecCommand != null && msg.EndExecCommand.Command == CommandType.Paste;
        }

        protected static bool IsBeginAsyncProcMessage(IFileOpMessageProxy msg) {
            if (msg.BeginRemove != null || msg.BeginDrop != null || msg.BeginDropNotify != null) {
                return true;
            }
            if (msg.BeginSetProperty != null && msg.BeginSetProperty.PropertyType == ItemPropertyType.Name) {
                return true;
            }
            return msg.BeginExecCommand != null && msg.BeginExecCommand.Command == CommandType.Paste;
        }
    }
}
