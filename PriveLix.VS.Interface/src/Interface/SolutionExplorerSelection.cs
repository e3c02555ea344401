namespace PriveLix.VS.Interface
{
    public class SolutionExplorerSelection
    {
        // May be empty, but not null
        public readonly SelectedItemInfo[] SelectedItems;

        public SolutionExplorerSelection( SelectedItemInfo[] selectedItems )
        {
            SelectedItems = selectedItems;
        }

    }
}
