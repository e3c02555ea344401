namespace PriveLix.Core
{
    public interface IEditedStatusHolder
    {
        void MarkAsDirty(string path, bool dirty);

        void MarkAsEdited(string path, bool edited);

        void Cleanup(string path);

        void CleanupAll();

        EditedStatus IsFileEdited(string path);

        event EditedStatusChangedEventHandler EditedStatusChanged;
    }
}
