/*
 * Handler signature that takes a project path and a flag for staying out of Solution Explorer.
 */
namespace PriveLix.VS.Interface
{
    public delegate void CreateProjectEventHandler( string path, bool notInSolutionExplorer );
}
