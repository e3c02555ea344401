/*
 * Event data for nodes added to a CPS project. Each Node holds a name and properties.
 * changeAlreadyOccurred is a public, writable flag that tells handlers whether the addition has
 * already taken place.
 */
namespace PriveLix.VS.Interface {
  using System;

  public class CPSProjectNodesAddedEventArgs : EventArgs {
    public Node[] nodes;
    public bool changeAlreadyOccurred;

    public CPSProjectNodesAddedEventArgs(Node[] nodes, bool changeAlreadyOccurred) {
      this.nodes = nodes;
      this.changeAlreadyOccurred = changeAlreadyOccurred;
    }

    public class Node {
      public readonly string name;
      public readonly INodeProperties properties;

      public Node(string name, INodeProperties properties) {
        this.name = name;
        this.properties = properties;
      }
    }
  }

  public delegate void CPSProjectNodesAddedEventHandler(object sender, CPSProjectNodesAddedEventArgs e);
}
