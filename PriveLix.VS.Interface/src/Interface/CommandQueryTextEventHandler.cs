/*
 * Handler signature that returns a string for the command described by the event arguments.
 */
namespace PriveLix.VS.Interface
{
    public delegate string CommandQueryTextEventHandler( object sender, CommandEventArgs e );
}
