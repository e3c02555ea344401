using System;

namespace VisualStudioIntegration
{
	/// <summary>
	/// Arguments for NodesAdded event
	/// </summary>
	public class NodesAddedEventArgs : EventArgs
	{
		/// <summary>
		/// array of nodes
		/// </summary>
		public Node[] nodes;

		/// <summary>
		/// Construct NodesAddedEventArgs
		/// </summary>
		/// <param name="nodes">array of nodes</param>
		public NodesAddedEventArgs(Node[] nodes)
		{
			this.nodes = nodes;
		}
		/// <summary>
		/// Added node
		/// </summary>
		public class Node
		{
			/// <summary>
			/// name of the new node (relative to the parent node)
			/// </summary>
			public readonly string name;
			/// <summary>
			/// is it a directory
			/// </summary>
			public readonly bool isDir;
	
			/// <summary>
			/// build Node
			/// </summary>
			/// <param name="name">name of the new node (relative to the parent node)</param>
			/// <param name="isDir">node is a directory</param>
			public Node(string name, bool isDir)
			{
				this.name = name;
				this.isDir = isDir;
			}
		}
	}
}
