/*
 * Wraps a single file-operation message and exposes one typed view of it per message kind. Each
 * property casts the stored message with "as", so it returns the message when it is of that type
 * or derives from it, and returns null otherwise. A null message makes every property null.
 * Consumers such as InitialState test these properties for null in turn to find out which kind of
 * message arrived, and then read or write its fields through the returned object.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
	public class FileOpMessageProxy : IFileOpMessageProxy
	{
		/// <summary>
		/// The wrapped message. It is set only by the constructor and is not reassigned anywhere in
		/// this class.
		/// </summary>
		IMessage	message;

		public FileOpMessageProxy(IMessage message) 
		{
			this.message = message;
		}

		#region IFileOpMessageProxy implementation

		/// <summary>
		/// Gives callers the untyped message when none of the typed views apply.
		/// </summary>
		public IMessage Message
		{
			get
			{
				return message;
			}
		}

		// BeginAddMessage
		//
		public BeginAddMessage BeginAdd
		{
			get
			{
				// An "as" cast never throws; a message of another type just yields null.
				return message as BeginAddMessage;
			}
		}
		//
		// EndAddMessage
		//
		public EndAddMessage EndAdd
		{
			get
			{
				return message as EndAddMessage;
			}
		}
		//
		// QueryAddMessage
		//
		public QueryAddMessage QueryAdd
		{
			get
			{
				// InitialState writes its answer into the Result of the object returned here, so
				// it must be the wrapped message itself and not a copy.
				return message as QueryAddMessage;
			}
		}
		//
		// AfterAddMessage
		//
		public AfterAddMessage AfterAdd
		{
			get
			{
				return message as AfterAddMessage;
			}
		}
		//
		// AfterProjectOpenedMessage
		//
		public AfterProjectOpenedMessage AfterProjectOpened
		{
			get
			{
				return message as AfterProjectOpenedMessage;
			}
		}

		//
		// QueryRenameMessage
		//
		public QueryRenameMessage QueryRename
		{
			get
			{
				return message as QueryRenameMessage;
			}
		}
		//
		// AfterRenameMessage
		//
		public AfterRenameMessage AfterRename
		{
			get
			{
				return message as AfterRenameMessage;
			}
		}

		//
		// QueryRemoveMessage
		//
		public QueryRemoveMessage QueryRemove
		{
			get
			{
				return message as QueryRemoveMessage;
			}
		}
		//
		// BeginRemoveMessage
		//
		public BeginRemoveMessage BeginRemove
		{
			get
			{
				// InitialState reads DeleteFromStorage and Nodes from this view before it switches
				// to the removing state.
				return message as BeginRemoveMessage;
			}
		}
		//
		// EndRemoveMessage
		//
		public EndRemoveMessage EndRemove
		{
			get
			{
				return message as EndRemoveMessage;
			}
		}
		//
		// AfterRemoveMessage
		//
		public AfterRemoveMessage AfterRemove
		{
			get
			{
				return message as AfterRemoveMessage;
			}
		}

		//
		// BeginDropMessage
		//
		public BeginDropMessage BeginDrop
		{
			get
			{
				// A non-null result here is enough for InitialState to switch to the dropping
				// state.
				return message as BeginDropMessage;
			}
		}
		//
		// EndDropMessage
		//
		public EndDropMessage EndDrop
		{
			get
			{
				return message as EndDropMessage;
			}
		}
		//
		// BeforeDropMessage
		//
		public BeforeDropMessage BeforeDrop
		{
			get
			{
				return message as BeforeDropMessage;
			}
		}
		//
		// BeginDropNotifyMessage
		//
		public BeginDropNotifyMessage BeginDropNotify
		{
			get
			{
				return message as BeginDropNotifyMessage;
			}
		}
		//
		// EndDropNotifyMessage
		//
		public EndDropNotifyMessage EndDropNotify
		{
			get
			{
				return message as EndDropNotifyMessage;
			}
		}

		//
		// BeginSetPropertyMessage
		//
		public BeginSetPropertyMessage BeginSetProperty
		{
			get
			{
				// InitialState checks PropertyType and TargetPath on this view to detect a folder
				// rename.
				return message as BeginSetPropertyMessage;
			}
		}
		//
		// EndSetPropertyMessage
		//
		public EndSetPropertyMessage EndSetProperty
		{
			get
			{
				return message as EndSetPropertyMessage;
			}
		}

		//
		// BeginExecCommandMessage
		//
		public BeginExecCommandMessage BeginExecCommand
		{
			get
			{
				// InitialState compares Command with CommandType.Paste on this view.
				return message as BeginExecCommandMessage;
			}
		}
		//
		// EndExecCommandMessage
		//
		public EndExecCommandMessage EndExecCommand
		{
			get
			{
				return message as EndExecCommandMessage;
			}
		}
		//
		// CutMessage
		//
		public CutMessage Cut
		{
			get
			{
				return message as CutMessage;
			}
		}
		//
		// CopyMessage
		//
		public CopyMessage Copy
		{
			get
			{
				return message as CopyMessage;
			}
		}
		//
		// PasteMessage
		//
		public PasteMessage Paste
		{
			get
			{
				return message as PasteMessage;
			}
		}

		//
		// BeginSaveItemMessage
		//
		public BeginSaveItemMessage BeginSaveItem
		{
			get
			{
				// InitialState checks IsSaveAs and passes Items on from this view.
				return message as BeginSaveItemMessage;
			}
		}
		//
		// EndSaveItemMessage
		//
		public EndSaveItemMessage EndSaveItem
		{
			get
			{
				return message as EndSaveItemMessage;
			}
		}
		//
		// CreateProjectMessage
		//
		public CreateProjectMessage CreateProject
		{
			get
			{
				return message as CreateProjectMessage;
			}
		}

		//
		// BeginProjectWalkMessage
		//
		public BeginProjectWalkMessage BeginProjectWalk
		{
			get
			{
				return message as BeginProjectWalkMessage;
			}
		}
		//
		// EndProjectWalkMessage
		//
		public EndProjectWalkMessage EndProjectWalk
		{
			get
			{
				return message as EndProjectWalkMessage;
			}
		}

		#endregion
			/// <summary>
			/// The properties below use the same as-cast pattern, so each returns null unless the
			/// message is of its type.
			/// </summary>
			public QueryAddExMessage QueryAddEx
		{
			get
			{
				return message as QueryAddExMessage;
			}
		}

		public QueryRemoveExMessage QueryRemoveEx
		{
			get
			{
				return message as QueryRemoveExMessage;
			}
		}

		public AfterRemoveExMessage AfterRemoveEx
		{
			get
			{
				return message as AfterRemoveExMessage;
			}
		}

		public BeginRemoveItemMessage BeginRemoveItem
		{
			get
			{
				return message as BeginRemoveItemMessage;
			}
		}

		public EndRemoveItemMessage EndRemoveItem
		{
			get
			{
				return message as EndRemoveItemMessage;
			}
		}

		public EndRemoveItemsMessage EndRemoveItems
		{
			get
			{
				return message as EndRemoveItemsMessage;
			}
		}
	}
}
