/*
 * Handler signature that returns one PathStatus for a path together with its child names.
 */
namespace PriveLix.VS.Interface
{
    public delegate PathStatus QueryVirtualStatusEventHandler( string path, string[] childs );
}
