using System;

namespace VisualStudioIntegration
{
	/// <summary>
	/// Arguments to NodesRemoved event
	/// </summary>
	public class NodesRemovedEventArgs : EventArgs
	{
		/// <summary>
		/// Array of removed nodes
		/// </summary>
		public Node[] nodes;
		/// <summary>
		/// Create from array of nodes.
		/// </summary>
		/// <param name="nodes">array of nodes</param>
		public NodesRemovedEventArgs(Node[] nodes)
		{
			this.nodes = nodes;
		}
		/// <summary>
		/// Removed node
		/// </summary>
		public class Node
		{
			/// <summary>
			/// Name of the node, relative to the root (path of the root item is empty string).
			/// </summary>
			public readonly string name;
			/// <summary>
			/// is it a directory
			/// </summary>
			public readonly bool isDir;
	
			/// <summary>
			/// Construct Node
			/// </summary>
			/// <param name="name">name of the node relative to the root (path of the root item is empty string).</param>
			/// <param name="isDir">is it a directory.</param>
			public Node(string name, bool isDir)
			{
				this.name = name;
				this.isDir = isDir;
			}
		}
	}
}
