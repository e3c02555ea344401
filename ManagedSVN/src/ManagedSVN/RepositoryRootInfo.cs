/*
 * Pairs a repository root URL with a UUID. The constructor stores both unchecked, and getters
 * expose them read-only.
 */
namespace ManagedSVN
{
    public class RepositoryRootInfo
    {
        private string m_URL;
        private string m_UUID;

        public RepositoryRootInfo(string url, string uuid)
        {
            m_URL = url;
            m_UUID = uuid;
        }

        public string URL { get { return m_URL; } }
        public string UUID { get { return m_UUID; } }
    }
}
