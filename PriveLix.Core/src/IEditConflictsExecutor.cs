/*
 * Interface with a single method, EditConflicts, that takes a file path.
 */
namespace PriveLix.Core
{
    public interface IEditConflictsExecutor
    {
        void EditConflicts(string path);
    }
}
