/*
 * Immutable user name and password plus a may-save flag, exposed as public readonly fields rather
 * than properties.
 */
namespace PriveLix.Subversion
{
    public sealed class SimpleCredentials
    {
        public readonly string User;
        public readonly string Pass;
        public readonly bool MaySave;

        public SimpleCredentials(string user, string pass, bool maySave)
        {
            User = user;
            Pass = pass;
            MaySave = maySave;
        }
    }
}
