/*
 * Immutable pair of a repository root URL and its UUID, with record value equality.
 */
namespace PriveLix.Subversion
{
    public sealed record RepositoryRootInfo
    {
        public string URL { get; }
        public string UUID { get; }

        public RepositoryRootInfo(string url, string uuid)
        {
            URL = url;
            UUID = uuid;
        }
    }
}
