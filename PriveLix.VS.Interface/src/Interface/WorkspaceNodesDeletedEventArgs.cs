/*
 * Event data for deleted workspace items, each given as a path and a WorkspaceNodeType. The public
 * array is shared by every handler.
 */
namespace PriveLix.VS.Interface {
  using System;

  public class WorkspaceNodesDeletedEventArgs : EventArgs {
    public Node[] nodes;

    public WorkspaceNodesDeletedEventArgs(Node[] nodes) {
      this.nodes = nodes;
    }

    public class Node {
      public readonly string Path;
      public readonly WorkspaceNodeType Type;

      public Node(string path, WorkspaceNodeType type) {
        Path = path;
        Type = type;
      }
    }
  }
}
