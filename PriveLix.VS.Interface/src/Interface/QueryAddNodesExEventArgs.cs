/*
 * Event data for a query raised before nodes are added. Each Node carries its source name, new
 * name, properties and a result flag that starts true. Handlers change one node with SetResult or
 * every node with SetAllResult, and the last call wins; the outcome is read back through
 * GetResult.
 */
namespace PriveLix.VS.Interface {
  using System;

  public class QueryAddNodesExEventArgs : EventArgs {
    public Node[] nodes;

    public QueryAddNodesExEventArgs(Node[] nodes) {
      this.nodes = nodes;
    }

    /// <summary>
    /// Overwrites every node's flag. nodes must be non-null, and an empty array changes nothing.
    /// </summary>
    public void SetAllResult(bool result) {
      foreach (var node in nodes)
        node.SetResult(result);
    }

    public class Node {
      public readonly string srcName;
      public readonly string newName;
      public readonly INodeProperties properties;

      bool result;

      public Node(string srcName, string newName, INodeProperties properties) {
        this.srcName = srcName;
        this.newName = newName;
        this.properties = properties;
        result = true;
      }

      public bool GetResult() => result;
      public void SetResult(bool result) => this.result = result;
    }
  }
}
