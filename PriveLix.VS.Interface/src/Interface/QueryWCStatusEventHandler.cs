/*
 * Handler signature that returns a PathStatus and takes no arguments.
 */
namespace PriveLix.VS.Interface
{
    public delegate PathStatus QueryWCStatusEventHandler();
}
