/*
 * Handles file-operation messages while no multi-step operation is running. ProcessMessage tests
 * the proxy's typed views in a fixed order, and the first match wins. A match either moves the
 * context to another state, passing along the message data it needs, or is handled here by
 * forwarding add and rename queries and notifications. Messages that match nothing go to the base
 * state.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	public class InitialState : StateBase
	{
		public InitialState (FileOperationsController context) : base(context) {}

		public override void ProcessMessage (IFileOpMessageProxy msg)
		{
			// A remove that does not delete from storage is not matched here and falls through to
			// the later checks.
			if (msg.BeginRemove != null && msg.BeginRemove.DeleteFromStorage) 
			{
				Context.ToRemovingState (msg.BeginRemove.Nodes); 
				return;
			} 
			if (msg.BeginDrop != null) 
			{
				Context.ToDroppingToState (msg.BeginDrop.Items);
				return;
			} 

			if (msg.BeginDropNotify != null) 
			{
				Context.ToDraggingFromState ();
				return;
			}

			// A folder-name change is matched only when its target path exists as a directory on
			// disk.
			if (msg.BeginSetProperty != null && msg.BeginSetProperty.PropertyType == ItemPropertyType.FolderName && System.IO.Directory.Exists (msg.BeginSetProperty.TargetPath)) 
			{
				Context.ToRenamingDir (msg.BeginSetProperty.TargetPath);
				return;
			}

			if (msg.QueryRename != null) 
			{
				ProcessQueryRename(msg.QueryRename);
				return;
			}

			if (msg.AfterRename != null) 
			{
				ProcessAfterRename (msg.AfterRename);
				return;
			}

			if (msg.QueryAdd != null) 
			{
				ProcessQueryAddMessage (msg.QueryAdd);
				return;
			}

			if (msg.AfterAdd != null) 
			{
				ProcessAfterAddMessage (msg.AfterAdd);
				return;
			}

			// Project creation outside Solution Explorer does not start the project-loading state.
			if (msg.CreateProject != null && !msg.CreateProject.IsNotInSolutionExplorer) 
			{
				Context.ToProjectLoadingState ();
				return;
			}

			if (msg.BeginExecCommand != null && msg.BeginExecCommand.Command == CommandType.Paste) 
			{
				Context.ToPastingState ();
				return;
			}

			if (msg.BeginSaveItem != null && msg.BeginSaveItem.IsSaveAs) 
			{
				Context.ToSavingAsState(msg.BeginSaveItem.Items);
				return;
			}

			if (msg.BeginProjectWalk != null) 
			{
				Context.ToProjectWalkingInInitialState ();
				return;
			}

			base.ProcessMessage (msg);
		}

		void ProcessQueryAddMessage (QueryAddMessage qam)
		{
			// The executor's answer is written back into the message so the sender can read it.
			qam.Result = Context.Executor.QueryAdd (qam.Nodes);
		}

		void ProcessAfterAddMessage (AfterAddMessage aam)
		{
			Context.Executor.AfterAdd (aam.Nodes);
		}
	}
}
