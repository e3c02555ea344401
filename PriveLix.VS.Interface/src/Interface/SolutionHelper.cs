namespace PriveLix.VS.Interface
{
    public interface ISolutionExplorer
    {
        /// <summary>
        /// Gets the SolutionExplorer selection. If there are not projects open getting the selection is recommended to
        /// isolate from DTE extensibility exceptions.
        /// </summary>
        /// <returns></returns>
        SolutionExplorerSelection GetSelection();

        /// <summary>
        /// Get information about selected items projects (by going up the hierarchy tree). When more than one projects are selected returns the first.
        /// </summary>
        /// <returns></returns>
        ProjectInfo GetSelectedProjectInfo();

        /// <summary>
        /// Retrieves information about childs of selected item. Returns only one level depth, may return null if selection is empty or there are no items with children.
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        SelectedItemInfo[] GetItemChilds( SelectedItemInfo root );

        void Activate();

        /// <summary>
        /// Tries to select a node in the hierarchy.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        bool SelectItem( IHierarchyItem item );
      
    }

    public interface IHierarchyItem
    {
        IHierarchyItem GetRoot();
        bool IsRoot();
    }

}
