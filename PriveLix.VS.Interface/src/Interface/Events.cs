/*
 * Defines two callback signatures: one receives a ProjectInfo, the other maps a path string to an
 * int.
 */
namespace PriveLix.VS.Interface
{
    public delegate void ProjectCreatedEventHandler(ProjectInfo projectInfo);
    public delegate int QueryLockStatusEventHandler(string path);
}
