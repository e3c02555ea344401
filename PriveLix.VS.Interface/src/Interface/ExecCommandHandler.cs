/*
 * Handler signature for a command run on a target path, with raw exec options and an isBegin flag.
 */
namespace PriveLix.VS.Interface
{
    public delegate void ExecCommandHandler( string targetPath, CommandType commandType, uint nCmdexecopt, bool isBegin );
}
