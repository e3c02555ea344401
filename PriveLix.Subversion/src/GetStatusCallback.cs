/*
 * Callback type taking a path and the Status given for it.
 */
namespace PriveLix.Subversion
{
	public delegate void GetStatusCallback(string path, Status status);
}
