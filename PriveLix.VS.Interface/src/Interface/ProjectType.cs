/*
 * Project kinds: unknown or C++ project.
 */
namespace PriveLix.VS.Interface
{
    public enum ProjectType
    {
        Unknown,
        CPlusPlusProject
    }
}
