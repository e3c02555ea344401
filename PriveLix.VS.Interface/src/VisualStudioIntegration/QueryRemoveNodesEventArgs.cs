using System;

namespace VisualStudioIntegration
{
	/// <summary>
	/// Arguments to QueryRemove event.
	/// </summary>
	public class QueryRemoveNodesEventArgs : EventArgs
	{
		/// <summary>
		/// Array of Remove nodes which will be queried
		/// </summary>
		public Node[] nodes;
		/// <summary>
		/// Create arguments from array of nodes.
		/// </summary>
		/// <param name="nodes">array of nodes</param>
		public QueryRemoveNodesEventArgs(Node[] nodes)
		{
			this.nodes = nodes;
		}

		/// <summary>
		/// Set all nodes in this event to specified result
		/// </summary>
		/// <param name="result">true if to allow removing</param>
		public void SetAllResult(bool result)
		{
			foreach ( Node node in nodes )
			{
				node.result = result;
			}
		}
		/// <summary>
		/// Node in QueryRemoveNodesEventArgs
		/// </summary>
		public class Node
		{
			/// <summary>
			/// name of the node
			/// </summary>
			public readonly string name;
			/// <summary>
			/// is it a directory
			/// </summary>
			public readonly bool isDir;
			/// <summary>
			/// result of removing the node. Set to false to cancel this operation.
			/// </summary>
			public bool result;
	
			/// <summary>
			/// Create QueryRemove node.
			/// </summary>
			/// <param name="name">name of the node</param>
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
