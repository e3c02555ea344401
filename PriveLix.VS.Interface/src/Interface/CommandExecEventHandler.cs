/*
 * Handler signature for executing a command from its CommandEventArgs; any result can be stored in
 * OutParam.
 */
namespace PriveLix.VS.Interface
{
    public delegate void CommandExecEventHandler( object sender, CommandEventArgs e );
}
