using System;

namespace VisualStudioIntegration
{
	/// <summary>
	/// Argument to NodesRenamed event
	/// </summary>
	public class NodesRenamedEventArgs : EventArgs
	{
		/// <summary>
		/// Array of nodes
		/// </summary>
		public Node[] nodes;
		/// <summary>
		/// Create event arguments from nodes.
		/// </summary>
		/// <param name="nodes">array of nodes.</param>
		public NodesRenamedEventArgs(Node[] nodes)
		{
			this.nodes = nodes;
		}
		/// <summary>
		/// Node of NodesRenamedEventArgs
		/// </summary>
		public class Node
		{
			/// <summary>
			/// old name of the node
			/// </summary>
			public readonly string oldName;
			/// <summary>
			/// new name of the node
			/// </summary>
			public readonly string newName;
			/// <summary>
			/// is it a directory
			/// </summary>
			public readonly bool isDir;
	
			/// <summary>
			/// Create renamed node item
			/// </summary>
			/// <param name="oldName">old name of the node</param>
			/// <param name="newName">new name of the node</param>
			/// <param name="isDir">is it a directory</param>
			public Node(string oldName, string newName, bool isDir)
			{
				this.oldName = oldName;
				this.newName = newName;
				this.isDir = isDir;
			}
		}
	}
}
