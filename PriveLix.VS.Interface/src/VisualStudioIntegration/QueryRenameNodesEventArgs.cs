using System;

namespace VisualStudioIntegration
{
	/// <summary>
	/// Argument to QueryRenameNodes event
	/// </summary>
	public class QueryRenameNodesEventArgs : EventArgs
	{
		/// <summary>
		/// Array of pairs 'old name' + 'new name' + 'isDirectory flag'
		/// </summary>
		public Node[] nodes;
		/// <summary>
		/// Create QueryRenameNodesEventArgs from array of nodes.
		/// </summary>
		/// <param name="nodes">array of nodes</param>
		public QueryRenameNodesEventArgs(Node[] nodes)
		{
			this.nodes = nodes;
		}

		/// <summary>
		/// Set all nodes in this event to specified result
		/// </summary>
		/// <param name="result">true if rename is allowed</param>
		public void SetAllResult(bool result)
		{
			foreach ( Node node in nodes )
			{
				node.result = result;
			}
		}
		/// <summary>
		/// Node of QueryRenameNodesEventArgs
		/// </summary>
		public class Node
		{
			/// <summary>
			/// Old name relative to the parent node.
			/// </summary>
			public readonly string oldName;
			/// <summary>
			/// New name of the node
			/// </summary>
			public readonly string newName;
			/// <summary>
			/// is it a directory
			/// </summary>
			public readonly bool isDir;
			/// <summary>
			/// result of renaming the node. Set to false to cancel this operation.
			/// </summary>
			public bool result;
	
			/// <summary>
			/// Create renamed node item
			/// </summary>
			/// <param name="oldName">old name relative to the parent node</param>
			/// <param name="newName">new name of the node</param>
			/// <param name="isDir">is it a directory</param>
			public Node(string oldName, string newName, bool isDir)
			{
				this.oldName = oldName;
				this.newName = newName;
				this.isDir = isDir;
				this.result = true;
			}
		}
	}
}
