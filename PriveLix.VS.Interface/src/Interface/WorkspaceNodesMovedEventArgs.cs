/*
 * Event data for moved workspace items. Each Node gives the new Path, the OldPath it came from,
 * and its WorkspaceNodeType.
 */
namespace PriveLix.VS.Interface {
  using System;

  public class WorkspaceNodesMovedEventArgs : EventArgs {
    public Node[] nodes;

    public WorkspaceNodesMovedEventArgs(Node[] nodes) {
      this.nodes = nodes;
    }

    public class Node {
      public readonly string Path;
      public readonly string OldPath;
      public readonly WorkspaceNodeType Type;

      /// <summary>
      /// The argument order is new path first, then old path; swapping them would silently invert
      /// the move.
      /// </summary>
      public Node(string path, string oldPath, WorkspaceNodeType type) {
        Path = path;
        OldPath = oldPath;
        Type = type;
      }
    }
  }
}
