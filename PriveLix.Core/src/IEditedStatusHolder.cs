namespace PriveLix.Core
{
    public interface IEditedStatusHolder
    {
        void MarkAsDirty(string path, bool dirty);

        void MarkAsEdited(string path, bool edited);

        /// <summary>
        /// Null forgets the path (as Cleanup does): the quick diff no longer follows its document.
        /// </summary>
        void MarkAsEdited(string path, bool? edited);

        void Cleanup(string path);

        void CleanupAll();

        EditedStatus IsFileEdited(string path);

        event EditedStatusChangedEventHandler EditedStatusChanged;
    }
}
