/*
 * Holds a tree of working-copy statuses below a root folder, with one node per path segment.
 * UpdateStatuses takes status listings for subfolders, builds a fresh subtree for each and grafts
 * it over the old one. It reports every path whose status changed, plus every node that was added
 * or removed. Each node also keeps a summary of itself and its descendants (the highest visual
 * status, a lock count and an unversioned flag), so queries on folders need no walk. After each
 * update, a set of deleted URLs with their revisions is rebuilt for ContainsDeletedItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ManagedSVN;
using PriveLix.Utils;

namespace PriveLix.Core {
    public class StatusHolder : IStatusHolder {
        // Nested Types
        private struct DeletedItemRef : IEquatable<DeletedItemRef> {
            private static StringComparer urlComparer = StringComparer.InvariantCulture;
            public readonly string Url;
            public readonly int Revision;
            public DeletedItemRef(string url, int revision) {
                Url = url;
                Revision = revision;
            }
            public bool Equals(DeletedItemRef other) {
                return urlComparer.Equals(other.Url, Url) && other.Revision == Revision;
            }
            public override bool Equals(object obj) {
                if (ReferenceEquals(null, obj)) {
                    return false;
                }
                if (obj.GetType() != typeof(DeletedItemRef)) {
                    return false;
                }
                return Equals((DeletedItemRef)obj);
            }
            public override int GetHashCode() {
                // The hash uses the same comparer as Equals, so equal keys always hash alike.
                return urlComparer.GetHashCode(Url) ^ Revision;
            }
        }
        
        /// <summary>
        /// One path segment. For a leaf, the Integral fields come from its own status; for a node
        /// with children, UpdateNodeStatus computes them from the children.
        /// </summary>
        private class Node {
            public int IntegralLocksCount;
            public bool IntegralHasUnversioned;
            public string Name;

            public RawStatus RawStatus = RawStatus.UnknownStatus;
            public VisualStatus IntegralStatus = VisualStatus.Unknown;
            /// <summary>
            /// Children are keyed without case, so looking up "Foo" finds a child stored as "foo".
            /// </summary>
            public readonly Dictionary<string, Node> Children = new Dictionary<string, Node>(StringComparer.InvariantCultureIgnoreCase);
            
            public Node(string name) {
                Name = name;
            }
            public Node GetChild(string name) {
                Node child;
                if (!Children.TryGetValue(name, out child)) {
                    return null;
                }
                return child;
            }
        }
        
        // Fields
        private readonly string rootPath;
        /// <summary>
        /// Null until the first UpdateStatuses call. Its Name may stay null, since the top node has
        /// no segment.
        /// </summary>
        private Node root;
        /// <summary>
        /// Used as a set; every stored value is null.
        /// </summary>
        private readonly Dictionary<DeletedItemRef, object> deletedNodes;

        // Constructor
        public StatusHolder(string rootPath) {
            this.rootPath = rootPath;
            this.deletedNodes = new Dictionary<DeletedItemRef, object>();
        }

        /// <summary>
        /// Only nodes without children get their summary here. Nodes with children are filled in
        /// later, bottom-up, by UpdateNodeStatus.
        /// </summary>
        private static void UpdateLeafNodeIntegralStatuses(Node node) {
            var status = node.RawStatus;
            if (node.Children.Count == 0) {
                node.IntegralStatus = GetNodeOwnVisualStatus(node);
                node.IntegralLocksCount = status.IsLocked ? 1 : 0;
                if (status.NodeStatus == WcStatusKind.Unversioned) {
                    node.IntegralHasUnversioned = true;
                }
            }
        }

        /// <summary>
        /// Walks the segments from the root and returns null as soon as one is missing, or when the
        /// path lies outside rootPath. An empty relative path returns the root itself.
        /// </summary>
        private Node GetNode(string path)
        {
            Node node = null;

            if (FileUtils.IsPathDescendant(rootPath, path))
            {
                var pathFromRoot = GetPathFromRoot(path);
                var relativeParts = SplitRelativePath(pathFromRoot);
                node = root;
                foreach (var part in relativeParts)
                {
                    if (node == null)
                        break;
                    node = node.GetChild(part);
                }
            }

            return node;
        }

        public NodeStatus GetStatus(string path) {
            var node = GetNode(path);
            if (node != null)
                return new NodeStatus(node.IntegralStatus, node.RawStatus);
            
            return NodeStatus.UnknownStatus;
        }

        public int GetIntegralLocksCount(string path) {
            var node = GetNode(path);
            if (node != null)
                return node.IntegralLocksCount;

            // -1 tells a path the tree does not hold apart from a tracked path with no locks.
            return -1;
        }

        /// <summary>
        /// Reports a node when its own status is Red or Yellow, when it is copied or when it is
        /// unversioned. It descends into a child only when the child's summary is not Green, the
        /// child is copied or something below it is unversioned. Other subtrees are skipped whole.
        /// Paths are built with Path.Combine, starting from rootPath.
        /// </summary>
        private static void RecursivelyGetPendingChanges(string currentPath, Node currentNode, List<PathRawStatus> result) {
            if (GetNodeOwnVisualStatus(currentNode) == VisualStatus.Red || 
                GetNodeOwnVisualStatus(currentNode) == VisualStatus.Yellow ||
                currentNode.RawStatus.Copied ||
                currentNode.RawStatus.NodeStatus == WcStatusKind.Unversioned)
                result.Add(new PathRawStatus(currentPath, currentNode.RawStatus));
            
            foreach (var pair in currentNode.Children) {
                string name = pair.Key;
                Node child = pair.Value;

                if (child.IntegralStatus != VisualStatus.Green || 
                    child.RawStatus.Copied ||
                    child.IntegralHasUnversioned)
                        RecursivelyGetPendingChanges(Path.Combine(currentPath, name), child, result);
            }
        }

        public IEnumerable<PathRawStatus> GetPendingChanges() {
            var result = new List<PathRawStatus>();
            if (root != null)
                RecursivelyGetPendingChanges(rootPath, root, result);
            
            return result;
        }

        public bool ContainsDeletedItem(string url, int revision) {
            var item = new DeletedItemRef(url, revision);
            return deletedNodes.ContainsKey(item);
        }

        /// <summary>
        /// A path counts as ignored when it, or any node met on the way down from the root, is
        /// ignored or unversioned. Example: with root\bin unversioned, root\bin\x.dll returns true
        /// at the bin step, even if x.dll has no node of its own.
        /// </summary>
        public bool IsIgnored(string path) {
            if (FileUtils.IsPathDescendant(rootPath, path)) {
                var pathFromRoot = GetPathFromRoot(path);
                var relativeParts = SplitRelativePath(pathFromRoot);
                var node = root;
                foreach (var part in relativeParts) {
                    if (node == null)
                        break;
                    if (IsNodeIgnored(node))
                        return true;

                    node = node.GetChild(part);
                }
                // A missing segment with no ignored ancestor before it gives false.
                if (node == null)
                    return false;
                
                return IsNodeIgnored(node);
            }
            
            return false;
        }

        /// <summary>
        /// Uses TextStatus, while the other checks in this class read NodeStatus.
        /// </summary>
        private static bool IsNodeIgnored(Node node) {
            if (node == null)
                return false;

            if (node.IntegralStatus == VisualStatus.Ignored)
                return true;
            if (node.RawStatus.TextStatus == WcStatusKind.Unversioned)
                return true;

            return false;
        }

        /// <summary>
        /// 	Updates repository statuses and returns paths that statuses were changed.
        /// </summary>
        /// <param name = "statusRoots">Recursive statuses</param>
        public string[] UpdateStatuses(params StatusRoot[] statusRoots)
        {
            // The deleted set is rebuilt only after all roots are grafted, so it reflects the
            // whole updated tree.
            ArrayList changedPaths = new ArrayList();

            foreach (var root in statusRoots)
            {
                // A status whose relative path is empty lands on the new subtree's top node
                // itself.
                Node newState = BuildSubtree(root.Statuses);
                string path = root.RootPath;
                string pathFromRoot = GetPathFromRoot(path);
                string[] steps = SplitRelativePath(pathFromRoot);
                if (steps.Length > 0)
                {
                    // Names the new top after its last segment so the Name checks in
                    // CompareSubtree match. When the update root is rootPath itself, the Name
                    // stays null.
                    newState.Name = steps[steps.Length - 1];
                }
                // Passed by ref so that the first call can create the root, or swap it entirely
                // when there are no steps.
                var changedNodes = ReplaceSubtree(ref this.root, rootPath, steps, newState, 0);
                changedPaths.AddRange(changedNodes);
            }

            this.deletedNodes.Clear();
            CacheDeletedNodesUrls(this.root);

            // A path can be reported both by an ancestor's summary change and by a subtree
            // comparison, so duplicates are removed.
            return PathListNormalizer.RemoveDuplicates(changedPaths);
        }

        /// <summary>
        /// Descends along steps and creates any missing node on the way. It swaps newNode in at the
        /// end, then recomputes the summaries on the way back up and reports each ancestor whose
        /// summary status changed. Example: rootPath C:\wc with steps [src, lib] visits C:\wc,
        /// C:\wc\src and C:\wc\src\lib, compares and swaps at lib, then recomputes src and the
        /// root.
        /// </summary>
        private ArrayList ReplaceSubtree(ref Node thisNode, string path, string[] steps, Node newNode, int currentStep) {
            var changedNodes = new ArrayList();
            
            // First check against null values
            if (thisNode == null) {
                // A new node takes the name of the step that led to it, or null at the top.
                thisNode = new Node(GetPreviousStepName(steps, currentStep));

                // A created node is reported when the incoming state is unversioned. Otherwise the
                // comparison against the empty node reports what differs.
                if (newNode.RawStatus.NodeStatus == WcStatusKind.Unversioned)
                    changedNodes.Add(path);
            }
            
            if (steps.Length == currentStep)
            {
                // We come to an end, compare subtree
                changedNodes.AddRange(CompareSubtree(path, thisNode, newNode));

                // Set new value, because we have not processing it in CompareSubtree
                thisNode = newNode;
            }
            else
            {
                string nextStep = steps[currentStep];
                var thisChild = thisNode.GetChild(nextStep);
                string nextPath = Path.Combine(path, nextStep);
                
                changedNodes.AddRange(ReplaceSubtree(ref thisChild, nextPath, steps, newNode, currentStep + 1));

                // Written back because the recursive call may have created or replaced the child
                // through its ref.
                thisNode.Children[nextStep] = thisChild;

                // Update status for the node
                bool hasUpdated = UpdateNodeStatus(thisNode);

                // Status has changed?
                // Add current node path to changed ones
                if (hasUpdated)
                    changedNodes.Add(path);
            }

            return changedNodes;
        }

        private static string GetPreviousStepName(string[] steps, int currentStep) {
            if (currentStep > 0)
                return steps[currentStep - 1];

            return null;
        }

        /// <summary>
        /// Compares summary status and lock state. It also counts a NodeStatus change, but only
        /// when neither side's summary is Unknown.
        /// </summary>
        private static bool HasStatusChanged(Node oldNode, Node newNode) {
            // Compare just VisualStatus and IsLocked
            if (oldNode.IntegralStatus != newNode.IntegralStatus ||
                oldNode.RawStatus.IsLocked != newNode.RawStatus.IsLocked) {
                    return true;
            }
            // Optimization for scenario: 
            // if no remote status is detected 
            // and the NodeStatus would be switched 
            // from 'normal' to 'modified' to 'normal'
            if (oldNode.IntegralStatus != VisualStatus.Unknown
                && newNode.IntegralStatus != VisualStatus.Unknown
                && oldNode.RawStatus.NodeStatus != newNode.RawStatus.NodeStatus) {
	                return true;
            }
            return false;
        }

        /// <summary>
        /// Reports this path if its status changed and recurses into children found on both sides.
        /// Every path under a child found on only one side is reported. Because lookup ignores
        /// case, a child renamed from "Foo" to "foo" fails the Name check in both loops, so both
        /// the old and the new subtree are reported.
        /// </summary>
        private ArrayList CompareSubtree(string path, Node oldNode, Node newNode) {
            ArrayList changedNodes = new ArrayList();

            // Check for difference in current node
            if (HasStatusChanged(oldNode, newNode)) {
                changedNodes.Add(path);
            }

            // Navigate old subtree
            foreach (var item in oldNode.Children) {
                string name = item.Key;
                string itemPath = Path.Combine(path, name);
                var newChild = newNode.GetChild(name);

                if (newChild != null && newChild.Name == name) {
                    Node oldChild = item.Value;
                    ArrayList subChanges = CompareSubtree(itemPath, oldChild, newChild);
                    changedNodes.AddRange(subChanges);
                }
                else {
                    Node oldChild = item.Value;
                    ArrayList subList = GetAllSubChildren(itemPath, oldChild);
                    changedNodes.AddRange(subList);
                }
            }

            // Navigate new subtree
            foreach (var item in newNode.Children)
            {
                string name = item.Key;
                var oldChild = oldNode.GetChild(name);

                if (oldChild == null || oldChild.Name != name) {
                    Node newChild = item.Value;
                    string itemPath = Path.Combine(path, name);
                    ArrayList subList = GetAllSubChildren(itemPath, newChild);
                    changedNodes.AddRange(subList);
                }
            }

            return changedNodes;
        }

        /// <summary>
        /// Starts from a nameless top node and pushes each status along its relative path. Segments
        /// that have no status of their own keep UnknownStatus as their raw status.
        /// </summary>
        private static Node BuildSubtree(StatusRoot.RecursiveStatus[] statuses) {
            Node parent = new Node(null);
            foreach (StatusRoot.RecursiveStatus status in statuses) {
                string[] steps = SplitRelativePath(status.RelativePath);
                PushPathStatus(parent, steps, status.Status, 0);
            }

            // Must run after every push so that the summaries see all leaves.
            UpdateNodeStatusRecursive(parent);
            return parent;
        }

        /// <summary>
        /// When a relative path appears twice, the later status overwrites the earlier one. A
        /// folder whose status arrives after its children skips the leaf update, because it already
        /// has children.
        /// </summary>
        private static void PushPathStatus(Node node, string[] steps, RawStatus status, int currentStep) {
            if (steps.Length == currentStep) {
                node.RawStatus = status;
                UpdateLeafNodeIntegralStatuses(node);
                return;
            }
            string step = steps[currentStep];
            Node child;
            if (!node.Children.TryGetValue(step, out child)) {
                child = new Node(step);
                node.Children.Add(step, child);
            }
            PushPathStatus(child, steps, status, currentStep + 1);
        }

        /// <summary>
        /// Returns the path followed by all its descendants, parents before children.
        /// </summary>
        private ArrayList GetAllSubChildren(string path, Node node) {
            ArrayList result = new ArrayList();
            result.Add(path);

            foreach (var pair in node.Children) {
                string name = pair.Key;
                Node child = pair.Value;

                string childPath = Path.Combine(path, name);
                ArrayList childResult = GetAllSubChildren(childPath, child);
                result.AddRange(childResult);
            }

            return result;
        }

        /// <summary>
        /// Adds the children's stored counts, so the children must already be current; callers work
        /// bottom-up.
        /// </summary>
        private static void UpdateNodeIntegralLocksCount(Node node) {
            node.IntegralLocksCount = 0;
            if (node.RawStatus.IsLocked) {
                node.IntegralLocksCount = 1;
            }

            foreach (var pair in node.Children) {
                Node childNode = pair.Value;
                node.IntegralLocksCount += childNode.IntegralLocksCount;
            }
        }

        /// <summary>
        /// Takes the highest VisualStatus value among the node's own status and its children's
        /// summaries. Example: own Green with one Red child gives Red if Red has the higher enum
        /// value. Returns true only when the summary status changes; changes to the lock count or
        /// the unversioned flag alone return false. Leaves return false and keep their values.
        /// </summary>
        private static bool UpdateNodeStatus(Node node) {
            if (node.Children.Count == 0)
                return false;

            UpdateNodeIntegralLocksCount(node);

            VisualStatus newStatus = GetNodeOwnVisualStatus(node);
            node.IntegralHasUnversioned = false;

            foreach (var pair in node.Children) {
                Node childNode = pair.Value;
                newStatus = (VisualStatus)Math.Max((int)newStatus, (int)childNode.IntegralStatus);

                if (childNode.IntegralHasUnversioned)
                    node.IntegralHasUnversioned = true;

            }
            if (node.IntegralStatus != newStatus) {
                node.IntegralStatus = newStatus;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Children are processed before the parent, because UpdateNodeStatus reads their
        /// summaries.
        /// </summary>
        private static void UpdateNodeStatusRecursive(Node node) {
            // Just need navigate to the root
            foreach (var pair in node.Children) {
                Node childNode = pair.Value;
                UpdateNodeStatusRecursive(childNode);
            }

            // Process current node
            UpdateNodeStatus(node);
        }

        // Split path in single peaces
        private static string[] SplitRelativePath(string path) {
            // Splitting an empty string would give one empty segment and create a nameless child,
            // so an empty path means no steps. Example: src\a.cs gives [src, a.cs].
            if (path.Length == 0)
                return new string[0];

            string[] steps = path.Split(Path.DirectorySeparatorChar);
            return steps;
        }

        private string GetPathFromRoot(string path) {
            // Cut off root
            string pathFromRoot = path.Remove(0, rootPath.Length);
            // Now trim leading separator
            if (pathFromRoot.StartsWith(Path.DirectorySeparatorChar.ToString()))
                pathFromRoot = pathFromRoot.Remove(0, 1);

            // Assumes path starts with rootPath. For example, rootPath C:\wc and path
            // C:\wc\src\a.cs give src\a.cs, and a path shorter than rootPath makes Remove throw.
            return pathFromRoot;
        }

        private static VisualStatus GetNodeOwnVisualStatus(Node node) {
            return StatusConverter.RawStatusToVisualStatus(node.RawStatus);
        }

        /// <summary>
        /// Skips Green subtrees whole. At the first deleted or replaced node it collects that
        /// node's entire subtree and does not search further down.
        /// </summary>
        private void CacheDeletedNodesUrls(Node node) {
            if (node == null || node.IntegralStatus == VisualStatus.Green)
                return;

            if (node.RawStatus.NodeStatus == WcStatusKind.Deleted || node.RawStatus.NodeStatus == WcStatusKind.Replaced) {
                AddDeletedNodeRecursively(node);
                return;
            }
            // Find in child nodes
            foreach (Node childNode in node.Children.Values)
            {
                CacheDeletedNodesUrls(childNode);
            }
        }

        private void AddDeletedNodeRecursively(Node node)
        {
            if (node.RawStatus.NodeStatus == WcStatusKind.Deleted || node.RawStatus.NodeStatus == WcStatusKind.Replaced)
            {
                // Only nodes with a DeletedURL are recorded. The same URL with different revisions
                // gives separate entries.
                if (node.RawStatus.DeletedURL != null)
                {
                    var item = new DeletedItemRef(node.RawStatus.DeletedURL, node.RawStatus.Revision);
                    deletedNodes[item] = null;
                }
            }

            foreach (Node childNode in node.Children.Values)
            {
                AddDeletedNodeRecursively(childNode);
            }
        }
    }
}
