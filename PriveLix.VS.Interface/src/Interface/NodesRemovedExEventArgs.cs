/*
 * Event data for nodes that have been removed. Each Node gives a name, its properties and the
 * isRemovedFromProjectOnly flag. There is no result flag, so handlers can only observe the
 * removal.
 */
namespace PriveLix.VS.Interface {
  using System;

  public class NodesRemovedExEventArgs : EventArgs {
    public Node[] nodes;

    public NodesRemovedExEventArgs(Node[] nodes) {
      this.nodes = nodes;
    }

    public class Node {
      public readonly string name;
      public readonly INodeProperties properties;
      public readonly bool isRemovedFromProjectOnly;

      public Node(string name, INodeProperties properties, bool isRemovedFromProjectOnly) {
        this.name = name;
        this.properties = properties;
        this.isRemovedFromProjectOnly = isRemovedFromProjectOnly;
      }
    }
  }
}
