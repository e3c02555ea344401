/*
 * Handler signature that returns the PathStatus light for a single path.
 */
namespace PriveLix.VS.Interface
{
    public delegate PathStatus QueryPathStatusEventHandler( string path );
}
