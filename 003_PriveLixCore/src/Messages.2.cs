using System;

namespace PriveLix.Core
{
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
