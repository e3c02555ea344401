using System;
using System.Collections.Generic;
using PriveLix.Utils;
using System.IO;

namespace PriveLix.Core
{
	/// <summary>
	/// "Dragging" state in the "File operations" state machine.
	/// </summary>
	public class DraggingFromState : AsyncProcGroup, IDisposable
	{
		private BackupSet backupSet = new BackupSet();

		/// <summary>
		/// Construct a new <c>DraggingFromState</c> with backup operations.
		/// </summary>
		/// <param name="context">A file operations context for state machine.</param>
		public DraggingFromState( FileOperationsController context )
			: base( context )
		{
		}

		#region IDisposable Members

		/// <summary>
		/// Free all used resources.
		/// </summary>
		public void Dispose()
		{
			backupSet.Dispose();
		}

		#endregion

		/// <summary>
		/// Process message.
		/// </summary>
		public override void ProcessMessage( IFileOpMessageProxy msg )
		{
			if( msg.EndDropNotify != null )
			{
				Context.ToInitialState();
				return;
			}
			if( msg.QueryRemove != null )
			{
				ProcessQueryRemove( msg.QueryRemove );
				if( msg.QueryRemove.Result )
				{
					foreach( NodeWithResult node in msg.QueryRemove.Nodes )
					{
						if( !backupSet.Contains( node.Path ) )
						{
							backupSet.Backup( node.Path );
						}
					}
				}
				return;
			}
			else
			if( msg.AfterRemove != null )
			{
				List<Node> restoredNodes = new List<Node>( msg.AfterRemove.Nodes.Length );
				foreach( Node node in msg.AfterRemove.Nodes )
				{
					if( !FileUtils.EntryExists( node.Path ) &&
						backupSet.Contains( node.Path ) )
					{
						backupSet.Restore( node.Path );
						restoredNodes.Add( node );
					}
				}
				Context.Executor.Remove( restoredNodes.ToArray() );
				return;
			}

			base.ProcessMessage( msg );
		}
	}
}
