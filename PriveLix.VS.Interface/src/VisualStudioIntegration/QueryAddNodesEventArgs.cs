using System;

namespace VisualStudioIntegration
{
	/// <summary>
	/// Argument to QueryAddNodes event
	/// </summary>
	public class QueryAddNodesEventArgs : EventArgs
	{
		/// <summary>
		/// Array of pairs 'name' - 'isDirectory flag'
		/// </summary>
		public Node[] nodes;

		/// <summary>
		/// Construct from nodes.
		/// </summary>
		/// <param name="nodes">array of nodes.</param>
		public QueryAddNodesEventArgs(Node[] nodes)
		{
			this.nodes = nodes;
		}

		/// <summary>
		/// Set all nodes in this event to specified result
		/// </summary>
		/// <param name="result">true if add is allowed</param>
		public void SetAllResult(bool result)
		{
			foreach (Node node in nodes)
			{
				node.result = result;
			}
		}
		/// <summary>
		/// Node in QueryAddNodesEventArgs
		/// </summary>
		public class Node
		{
			/// <summary>
			/// Name relative to the parent node.
			/// </summary>
			public readonly string name;
			/// <summary>
			/// is it a directory
			/// </summary>
			public readonly bool isDir;
			/// <summary>
			/// result of adding the node. Set to false to cancel this operation.
			/// </summary>
			public bool result;
	
			/// <summary>
			/// Create node item
			/// </summary>
			/// <param name="name">name relative to the parent node</param>
			/// <param name="isDir">is it a directory</param>
			public Node(string name, bool isDir)
			{
				this.name = name;
				this.isDir = isDir;
				this.result = true;
			}
		}
	}
}
