namespace PriveLix.Subversion
{
	// Values of the Subversion library's svn_depth_t, as sent to the worker.
	public enum SvnDepth
	{
		Unknown = -2,
		Empty = 0,
		Infinity = 3
	}
}
