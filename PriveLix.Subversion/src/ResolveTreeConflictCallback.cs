/*
 * Delegate that receives a ConflictOption and returns the ConflictOption to use.
 */
namespace PriveLix.Subversion
{
	public delegate ConflictOption ResolveTreeConflictCallback(ConflictOption option);
}
