namespace PriveLix.Core
{
    /// <summary>
    /// Tells whether the editor holds unsaved or quick-diff changes for a file, for the status tree.
    /// </summary>
    public interface IEditedStatusProvider
    {
        EditedStatus GetEditedStatus(string path);
    }
}
