/*
 * Immutable description of one selected item: its file name, its kind, the hierarchy object it
 * came from, and its item id within that hierarchy.
 */
namespace PriveLix.VS.Interface
{
    public class SelectedItemInfo
    {
        public readonly string Filename;
        public readonly ItemType ItemType;
        // Either IUnknown, wrapper or IHierarchy
        public readonly object Hierarchy;
        public readonly uint ItemId;
        public SelectedItemInfo( string filename, ItemType itemType, object hierarchy, uint itemid )
        {
            this.Filename = filename;
            this.ItemType = itemType;
            this.Hierarchy = hierarchy;
            this.ItemId = itemid;
        }

    }
}
