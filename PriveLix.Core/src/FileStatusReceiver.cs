/*
 * Collects the statuses that a status request reports, keyed by path without regard to case, the
 * same way the status tree looks paths up. Every entry is asked for (normal and ignored items
 * included), so the tree can tell green, ignored and unknown paths apart.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace PriveLix.Core
{
    public class FileStatusReceiver
    {
        public readonly Dictionary<string, ManagedSVN.Status> Statuses =
            new Dictionary<string, ManagedSVN.Status>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Reads the status of the path, and with recursive set, of everything below it.
        /// </summary>
        public FileStatusReceiver(ManagedSVN.Client client, string path, bool recursive)
        {
            client.GetStatus(path, recursive, true, true, false, OnStatus);
        }

        private void OnStatus(string path, ManagedSVN.Status status)
        {
            Statuses[path] = status;
        }

        /// <summary>
        /// Returns the status of one path, or null when the request reports none for it.
        /// </summary>
        public static ManagedSVN.Status GetStatus(ManagedSVN.Client client, string path)
        {
            ManagedSVN.Status status;
            new FileStatusReceiver(client, path, false).Statuses.TryGetValue(path, out status);
            return status;
        }

        public static PriveLix.Subversion.Status GetStatus(PriveLix.Subversion.SvnClient client, string path, CancellationToken cancellationToken)
        {
            PriveLix.Subversion.Status result = null;
            client.GetStatus(path, PriveLix.Subversion.SvnDepth.Empty, true, true, false,
                delegate(string statusPath, PriveLix.Subversion.Status status)
                {
                    if (string.Equals(statusPath, path, StringComparison.OrdinalIgnoreCase))
                    {
                        result = status;
                    }
                }, cancellationToken);
            return result;
        }
    }
}
