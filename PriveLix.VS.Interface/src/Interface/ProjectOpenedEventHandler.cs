/*
 * Handler signature for a project event that carries an added flag and the project's ProjectInfo.
 */
namespace PriveLix.VS.Interface
{
    public delegate void ProjectOpenedEventHandler( bool added, ProjectInfo projectInfo );
}
