/*
 * Two removal modes, delete from storage or exclude from project, each with an alias.
 */
namespace PriveLix.VS.Interface
{
    public enum RemoveType
    {
        RemoveFromStorage,
        ExcludeFromProject,

        DeleteItem = RemoveFromStorage,
        RemoveFromProject = ExcludeFromProject,
    }

}
