using System;

namespace VisualStudioIntegration
{
	/// <summary>
	/// Delegate for DeleteDirectory.
	/// Parameters: directory path, isDelFromStorage flag.
	/// </summary>
	public delegate bool DeleteDirectoryEventHandler(
		string path,
		bool   delFromStorage
	);

	/// <summary>
	/// Delegate for NotifyDeletion.
	/// Parameters: start flag, isDelFromStorage flag.
	/// </summary>
	public delegate void NotifyDeletionEventHandler(
		bool start,
		bool delFromStorage
	);

	/// <summary>
	/// Delegate for handling NodesRemoved event
	/// </summary>
	public delegate void NodesRemovedEventHandler( object sender, NodesRemovedEventArgs e );

	/// <summary>
	/// Delegate for handling NodesRenamed event
	/// </summary>
	public delegate void NodesRenamedEventHandler( object sender, NodesRenamedEventArgs e );

	/// <summary>
	/// Delegate for QueryRemove event. Set result of the nodes.
	/// </summary>
	public delegate void QueryRemoveNodesEventHandler( object sender, QueryRemoveNodesEventArgs e );

	/// <summary>
	/// Delegate for QueryRename event. Set result of the nodes.
	/// </summary>
	public delegate void QueryRenameNodesEventHandler( object sender, QueryRenameNodesEventArgs e );


	/// <summary>
	/// Delegate for QueryPathStatus event.
	/// </summary>
	public delegate PathStatus QueryPathStatusEventHandler(string path);

	/// <summary>
	/// Delegate for QueryWCStatus event.
	/// </summary>
	public delegate PathStatus QueryWCStatusEventHandler();

	/// <summary>
	/// Status of a path in the solution.
	/// </summary>
	public enum PathStatus
	{
		/// <summary>
		/// No status - use parent status
		/// </summary>
		None,
		/// <summary>
		/// Green status
		/// </summary>
		Green,
		/// <summary>
		/// Yellow status
		/// </summary>
		Yellow,
		/// <summary>
		/// Red status
		/// </summary>
		Red
	}

	/// <summary>
	/// Delegate for SolutionVariableChanged event.
	/// </summary>
	public delegate void SolutionVariableChangedEventHandler(object sender, SolutionVariableChangedEventArgs e);
}
