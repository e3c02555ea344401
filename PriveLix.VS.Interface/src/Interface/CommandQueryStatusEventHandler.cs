/*
 * Handler signature that answers with a CommandState for the command described by the event data.
 */
namespace PriveLix.VS.Interface
{
    public delegate CommandState CommandQueryStatusEventHandler( object sender, CommandEventArgs e );
}
