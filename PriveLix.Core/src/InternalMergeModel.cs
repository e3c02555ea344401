/*
 * Thin pass-through to a ManagedSVN Client for text-conflict details, conflict resolution and
 * binary-file checks; each call opens its own Client and disposes it before returning, so nothing
 * is kept between calls.
 */
using ManagedSVN;

namespace PriveLix.Core
{
    public class InternalMergeModel : IInternalMergeModel
    {
        public TextConflictInformation GetTextConflictInformation(string path)
        {
            using (Client client = new Client())
            {
                return client.GetTextConflictInformation(path);
            }
        }

        public void ResolveTextConflict(string nodePath, string mergedPath)
        {
            using (Client client = new Client())
            {
                client.ResolveTextConflict(nodePath, mergedPath);
            }
        }

        public bool IsFileBinary(string path)
        {
            using (Client client = new Client())
            {
                return client.IsFileBinary(path);
            }
        }
    }
}
