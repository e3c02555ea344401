/*
 * Names a Subversion error code value, here the cancellation error.
 */
namespace PriveLix.Subversion
{
	public enum SvnErrorCode
	{
		SVN_ERR_CANCELLED = 200015
	}
}
