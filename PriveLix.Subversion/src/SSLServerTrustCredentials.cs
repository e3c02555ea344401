/*
 * Positional record holding a set of SSL authentication failures and whether the answer may be
 * saved.
 */
namespace PriveLix.Subversion
{
    public record SSLServerTrustCredentials(SSLAuthFailures Failures, bool MaySave)
    {
        public void Deconstruct(out SSLAuthFailures Failures, out bool MaySave)
        {
            Failures = this.Failures;
            MaySave = this.MaySave;
        }
    };
}
