/*
 * Record of an integer error code and a message; the second constructor takes an ErrorCode enum
 * and stores its int value.
 */
namespace PriveLix.Subversion
{
    public sealed record SvnError(int aprErr, string msg)
    {
        public SvnError(ErrorCode aprErr, string msg) : this((int)aprErr, msg) { }
    }
}
