namespace PriveLix.VS.UI
{
    /// <summary>
    /// Native resource ids of the package's resources (beside the menu resource 1000 that PriveLix.cs names).
    /// The bitmap art itself is not in the tree: the frame shows no icon for an id without a resource.
    /// </summary>
    internal static class Resources
    {
        /// <summary>The pending-changes bitmap strip; image 0 is the tool window's icon.</summary>
        public const int Bitmap_PendingChanges = 1001;
    }
}
