/*
 * Callback type taking one WcNotify and returning nothing.
 */
namespace PriveLix.Subversion
{
	public delegate void ItemOperationCallback(WcNotify notify);
}
