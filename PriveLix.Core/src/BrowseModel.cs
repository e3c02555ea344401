/*
 * Wraps one remote repository session opened through the client: Connect opens or replaces it, and
 * the root-URL and directory-listing calls read through it until Dispose releases it.
 */
using System;
using ManagedSVN;
using PriveLix.Utils;

namespace PriveLix.Core
{

    public class BrowseModel : IBrowseModel, IDisposable
    {
        private readonly Client client;
        private RemoteSession session;

        public BrowseModel(Client client)
        {
            this.client = client;
        }

        /// <summary>
        /// Any earlier session is disposed before the new one opens, so at most one is held at a
        /// time; the returned value is the new session's relative path for the given URL.
        /// </summary>
        public String Connect(String url)
        {
            if(session != null)
            {
                session.Dispose();
                session = null;
            }
            session = client.OpenRemoteSession(url);
            return session.GetRelativePath();
        }

        public String GetRepositoryRootUrl()
        {
            // Relies on Connect having set the session first.
            return session.GetRepositoryRootUrl();
        }

        public String[] GetDirectories(String relativePath)
        {
            try
            {
                return client.GetDirectories(session, relativePath);
            }
            catch(Exception ex)
            {
                // Access-denied failures are wrapped in ForbiddenException; every other error is
                // rethrown with its stack intact.
                if(PriveLix.Utils.ExceptionMessageRetriever.IsForbiddenError(ex))
                {
                    throw new ForbiddenException(ex);
                }
                throw;
            }
        }

        public void Dispose()
        {
            if(session != null)
            {
                session.Dispose();
                session = null;
            }
        }
    }
}
