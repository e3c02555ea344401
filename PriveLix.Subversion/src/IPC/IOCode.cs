/*
 * Internal codes for remove and rename, with values 25 and 26.
 */
namespace PriveLix.Subversion.IPC
{
    internal enum IOCode
    {
        REMOVE = 25,
        RENAME = 26
    }
}
