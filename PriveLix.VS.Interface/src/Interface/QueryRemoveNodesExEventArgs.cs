/*
 * Event data for a query raised before nodes are removed. Each Node keeps its name, properties and
 * isRemovedFromProjectOnly, plus a result flag.
 */
namespace PriveLix.VS.Interface {
  using System;

  public class QueryRemoveNodesExEventArgs : EventArgs {
    public Node[] nodes;

    public QueryRemoveNodesExEventArgs(Node[] nodes) {
      this.nodes = nodes;
    }

    public void SetAllResult(bool result) {
      foreach (var node in nodes)
        node.SetResult(result);
    }

    public class Node {
      public readonly string name;
      public readonly INodeProperties properties;
      public readonly bool isRemovedFromProjectOnly;

      bool result;

      public Node(string name, INodeProperties properties, bool isRemovedFromProjectOnly) {
        this.name = name;
        this.properties = properties;
        this.isRemovedFromProjectOnly = isRemovedFromProjectOnly;
        // The flag starts true, so a node stays accepted unless some handler calls
        // SetResult(false). A later SetAllResult or SetResult overwrites earlier choices.
        result = true;
      }

      public bool GetResult() => result;
      public void SetResult(bool result) => this.result = result;
    }
  }
}
