/*
 * Handles file operation messages for version control and provides a command that shows a file's
 * changes. StateBase wraps each raw message in a proxy and hands it to a virtual handler that
 * ignores it unless a subclass overrides it. Its helpers pass add, rename, copy and remove queries
 * to Context.Executor and store the answer on the message. ShowChangesCommand uses the internal
 * diff when it can, and otherwise falls back to TortoiseSVN.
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

    public class ShowChangesCommand : TortoiseVirtualSingleCommand {
        public ShowChangesCommand(CommandContext ctx, ICommandTargetProvider targetProvider, IInternalDiffCommandExecutor internalDiffCommandExecutor)
            : base(ctx.TortoiseSvn.Diff, ctx, targetProvider, false)
        {
            InternalDiffCommandExecutor = internalDiffCommandExecutor;
        }

        protected readonly IInternalDiffCommandExecutor InternalDiffCommandExecutor;

        /// <summary>
        /// Only the first target is used. Its path has its case corrected before the internal diff
        /// check, and the base command runs when the internal diff is not used.
        /// </summary>
        public override void Exec() {
            Target target = TargetProvider.GetTargets()[0];
            string path = FileNameCaseResolver.CorrectPath(target.Path);
            if (UseInternalDiff(path)) {
                ShowInternalDiffForTarget(path);
                return;
            }
            base.Exec();
        }

        protected virtual void ShowInternalDiffForTarget(string path) {
            InternalDiffCommandExecutor.ShowDiff(path);
        }

        /// <summary>
        /// A file target opens a diff. Any other target opens a repository status for its path.
        /// </summary>
        protected override void ExecTortoise() {
            Target[] targets = TargetProvider.GetTargets();
            if (targets[0].Kind == TargetKind.File) {
                Exec(Context.TortoiseSvn.Diff(targets[0].Path), false);
                return;
            }
            Exec(Context.TortoiseSvn.RepoStatusSync(new string[] { targets[0].Path }), true);
        }

        /// <summary>
        /// The label depends on the first target's kind. The {0} slot is left for the caller to
        /// fill.
        /// </summary>
        protected override string CommandNamePattern {
            get {
                Target[] targets = TargetProvider.GetTargets();
                if (targets[0].Kind == TargetKind.File) {
                    return "&Show Differences{0}";
                }
                return "&Show Changes{0}";
            }
        }

        /// <summary>
        /// The option is checked first, so the executor is asked about the path only when the
        /// internal diff is enabled.
        /// </summary>
        bool UseInternalDiff(string path) {
            return Context.OptionsAccessor.IsInternalDiffEnabled() && InternalDiffCommandExecutor.IsDiffAvailable(path);
        }
    }
}
