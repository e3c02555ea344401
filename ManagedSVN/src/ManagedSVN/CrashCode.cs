/*
 * Lists crash kinds: none, abort, and assertion or malfunction, each also in a no-return form.
 */
namespace ManagedSVN
{
    public enum CrashCode
    {
        Null,

        Abort,

        SvnAssert,
        SvnAssertNoRet,

        SvnErrMalfunction,
        SvnErrMalfunctionNoRet
    }
}
