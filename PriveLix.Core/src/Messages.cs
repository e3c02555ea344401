using System;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    /// <summary>
    /// A message to report that something wrong happened 
    /// </summary>
    public class ExceptionMessage : IMessage
    {
        public Exception Exception;
        public bool Rethrow;

        public ExceptionMessage(Exception ex)
        {
            Exception = ex;
            Rethrow = true;
        }

    }

    /// <summary>
    /// A message to notify about beginning item addition process.
    /// </summary>
    public class BeginAddMessage : IMessage
    {
        public bool addExisting;

        public BeginAddMessage(bool addExisting)
        {
            this.addExisting = addExisting;
        }
    }

    /// <summary>
    /// A message to notify about item addition process ending.
    /// </summary>
    public class EndAddMessage : IMessage
    {
        public bool addExisting;

        public EndAddMessage(bool addExisting)
        {
            this.addExisting = addExisting;
        }
    }

    /// <summary>
    /// A message to let listeners process addition of items and decide 
    /// whether they allow adding them.
    /// </summary>
    public class QueryAddMessage : IMessage
    {
        public NodeWithResult[] Nodes;
        public bool Result;

        public QueryAddMessage(NodeWithResult[] nodes)
        {
            this.Nodes = nodes;
            Result = true;
        }
    }

    /// <summary>
    /// A message to notify that new items has been added.
    /// </summary>
    public class AfterAddMessage : IMessage
    {
        public Node[] Nodes;

        public AfterAddMessage(Node[] nodes)
        {
            Nodes = nodes;
        }
    }

    /// <summary>
    /// A message to notify that a project has been opened.
    /// </summary>
    public class AfterProjectOpenedMessage : IMessage
    {
        public bool IsAdded;
        public string ProjectFileName;
        public string[] ProjectFiles;
        public string[] SccSpecialFiles;
        public Guid ProjectType;

        public AfterProjectOpenedMessage(bool isAdded, string projectFileName, string[] projectFiles, string[] sccSpecialFiles, Guid projectType)
        {
            IsAdded = isAdded;
            ProjectFileName = projectFileName;
            ProjectFiles = projectFiles;
            SccSpecialFiles = sccSpecialFiles;
            ProjectType = projectType;
        }
    }

    /// <summary>
    /// A message to notify that a project walk has started.
    /// </summary>
    public class BeginProjectWalkMessage : IMessage
    {
        public BeginProjectWalkMessage()
        {
        }
    }

    /// <summary>
    /// A message to notify that a status walk ended.
    /// </summary>
    public class EndProjectWalkMessage : IMessage
    {
        public EndProjectWalkMessage()
        {
        }
    }

    /// <summary>
    /// A message to let listeners decide whether they allow renaming.
    /// </summary>
    public class QueryRenameMessage : IMessage
    {
        public NodePairWithResult[] Nodes;
        public bool Result;

        public QueryRenameMessage(params NodePairWithResult[] nodes)
        {
            this.Nodes = nodes;
            Result = true;
        }
    }

    /// <summary>
    /// A message to notify that an item has been renamed.
    /// </summary>
    public class AfterRenameMessage : IMessage
    {
        public NodePair[] Nodes;

        public AfterRenameMessage(params NodePair[] nodes)
        {
            this.Nodes = nodes;
        }
    }

    /// <summary>
    /// A message to let listeners decide whether they allow item removal.
    /// </summary>
    public class QueryRemoveMessage : IMessage
    {
        public NodeWithResult[] Nodes;
        public bool Result;

        public QueryRemoveMessage(params NodeWithResult[] nodes)
        {
            this.Nodes = nodes;
            Result = true;
        }
    }

    /// <summary>
    /// A message to notify that item removal process will start.
    /// </summary>
    public class BeginRemoveMessage : IMessage
    {
        public bool DeleteFromStorage;
        public NodeWithMember[] Nodes;

        public BeginRemoveMessage(bool deleteFromStorage, params NodeWithMember[] nodes)
        {
            DeleteFromStorage = deleteFromStorage;
            this.Nodes = nodes;
        }
    }

    /// <summary>
    /// A message to notify that item removal has ended.
    /// </summary>
    public class EndRemoveMessage : IMessage
    {
        public EndRemoveMessage()
        {
        }
    }

    /// <summary>
    /// A message to notify that an item has been removed from a solution.
    /// </summary>
    public class AfterRemoveMessage : IMessage
    {
        public Node[] Nodes;

        public AfterRemoveMessage(params Node[] nodes)
        {
            this.Nodes = nodes;
        }
    }

    /// <summary>
    /// A message to notify listeners that items drop is about to start
    /// </summary>
    public class BeginDropMessage : IMessage
    {
        public string[] Items;
        public uint KeyState;

        public BeginDropMessage(string[] items, uint keyState)
        {
            Items = items;
            KeyState = keyState;
        }
    }

    /// <summary>
    /// A message to notify listeners that items drop is about to end
    /// </summary>
    public class EndDropMessage : IMessage
    {
        public string[] Items;
        public uint KeyState;

        public EndDropMessage(string[] items, uint keyState)
        {
            Items = items;
            KeyState = keyState;
        }
    }

    /// <summary>
    /// A message to notify listeners that items drag move operations over a target.
    /// </summary>
    public class BeforeDropMessage : IMessage
    {
        public string[] Items;
        public uint Effect;

        public BeforeDropMessage(string[] items, uint effect)
        {
            Items = items;
            Effect = effect;
        }
    }

    /// <summary>
    /// A message to notify listeners that a drop operation is about to commence.
    /// </summary>
    public class BeginDropNotifyMessage : IMessage
    {
        public bool Dropped;
        public uint Effects;

        public BeginDropNotifyMessage(bool dropped, uint effects)
        {
            Dropped = dropped;
            Effects = effects;
        }
    }

    /// <summary>
    /// A message to notify listeners that a drop operation has completed.
    /// </summary>
    public class EndDropNotifyMessage : IMessage
    {
        public bool Dropped;
        public uint Effects;

        public EndDropNotifyMessage(bool dropped, uint effects)
        {
            Dropped = dropped;
            Effects = effects;
        }
    }

    public class BeginSetPropertyMessage : IMessage
    {
        public string TargetPath;
        public ItemPropertyType PropertyType;

        public BeginSetPropertyMessage(string targetPath, ItemPropertyType propertyType)
        {
            TargetPath = targetPath;
            PropertyType = propertyType;
        }
    }

    public class EndSetPropertyMessage : IMessage
    {
        public string TargetPath;
        public ItemPropertyType PropertyType;

        public EndSetPropertyMessage(string targetPath, ItemPropertyType propertyType)
        {
            TargetPath = targetPath;
            PropertyType = propertyType;
        }
    }

    public class BeginExecCommandMessage : IMessage
    {
        public string TargetPath;
        public CommandType Command;
        public uint CommandOptions;

        public BeginExecCommandMessage(string targetPath, CommandType command, uint commandOptions)
        {
            TargetPath = targetPath;
            Command = command;
            CommandOptions = commandOptions;
        }
    }

    public class EndExecCommandMessage : IMessage
    {
        public string TargetPath;
        public CommandType Command;
        public uint CommandOptions;

        public EndExecCommandMessage(string targetPath, CommandType command, uint commandOptions)
        {
            TargetPath = targetPath;
            Command = command;
            CommandOptions = commandOptions;
        }
    }

    public class CutMessage : IMessage
    {
        public readonly string[] Items;
        public CutMessage(string[] items)
        {
            Items = items;
        }
    }

    public class CopyMessage : IMessage
    {
        public readonly string[] Items;
        public CopyMessage(string[] items)
        {
            Items = items;
        }
    }

    public class PasteMessage : IMessage
    {
        public readonly string[] Items;
        public readonly uint Effects;
        public PasteMessage(string[] items, uint effects)
        {
            Items = items;
            Effects = effects;
        }
    }

    public class BeginSaveItemMessage : IMessage
    {
        public readonly string[] Items;
        public readonly bool IsSaveAs;

        public BeginSaveItemMessage(string[] items, bool isSaveAs)
        {
            Items = items;
            IsSaveAs = isSaveAs;
        }
    }

    public class EndSaveItemMessage : IMessage
    {
        public readonly string[] Items;
        public readonly bool IsSaveAs;
        public readonly bool Canceled;

        public EndSaveItemMessage(string[] items, bool isSaveAs, bool canceled)
        {
            Items = items;
            IsSaveAs = isSaveAs;
            Canceled = canceled;
        }
    }

    public class WorkspaceNodesDeletedMessage : IMessage
    {
        public PriveLix.VS.Interface.WorkspaceNodesDeletedEventArgs.Node[] Nodes;
        public WorkspaceNodesDeletedMessage(PriveLix.VS.Interface.WorkspaceNodesDeletedEventArgs e)
        {
            Nodes = e.nodes;
        }
    }

    public class BeginRemoveItemMessage : IMessage
    {
        public bool DeleteFromStorage;
        public PriveLix.VS.Interface.RemoveItemsEventArgs.Node[] Nodes;
        public BeginRemoveItemMessage(PriveLix.VS.Interface.RemoveItemsEventArgs e)
        {
            DeleteFromStorage = e.delFromStorage;
            Nodes = e.nodes;
        }
    }

    public class EndRemoveItemMessage : IMessage
    {
        public EndRemoveItemMessage() { }
    }

    public class BeginRemoveItemsMessage : IMessage
    {
        public bool DeleteFromStorage;
        public PriveLix.VS.Interface.RemoveItemsEventArgs.Node[] Nodes;
        public BeginRemoveItemsMessage(PriveLix.VS.Interface.RemoveItemsEventArgs e)
        {
            DeleteFromStorage = e.delFromStorage;
            Nodes = e.nodes;
        }
    }

    public class EndRemoveItemsMessage : IMessage
    {
        public EndRemoveItemsMessage() { }
    }

    public class AfterRemoveExMessage : IMessage
    {
        public PriveLix.VS.Interface.NodesRemovedExEventArgs.Node[] Nodes;
        public AfterRemoveExMessage(PriveLix.VS.Interface.NodesRemovedExEventArgs e)
        {
            Nodes = e.nodes;
        }
    }

    public class BeginDropAreaMessage : IMessage
    {
        public string[] Items;
        public UInt32 KeyState;
        public UInt32 Area;

        public BeginDropAreaMessage(string[] items, UInt32 keyState, UInt32 area)
        {
            Items = items;
            KeyState = keyState;
            Area = area;
        }
    }

    public class EndDropAreaMessage : IMessage
    {
        public string[] Items;
        public UInt32 KeyState;
        public UInt32 Area;

        public EndDropAreaMessage(string[] items, UInt32 keyState, UInt32 area)
        {
            Items = items;
            KeyState = keyState;
            Area = area;
        }
    }
}
