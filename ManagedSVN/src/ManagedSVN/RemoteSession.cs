/*
 * Binds one pooled worker to a remote session for a repository root URL and relative path.
 * Requests bracket their use of the worker with LockWorker and UnlockWorker, which keep a count.
 * Dispose sends the session close request and returns the worker to the pool only while that count
 * is zero. TranslationParams pairs an end-of-line string with a keyword table, and the conflict
 * classes are plain field holders.
 */
using System;
using PriveLix.Utils;
using System.Collections;

namespace ManagedSVN
{
	public class TranslationParams
	{
		private string eol = null;
		private Hashtable keywords = null;

		public TranslationParams(string eol, Hashtable keywords)
		{
			this.eol = eol;
			this.keywords = keywords;
		}

		/// <summary>
		/// Builds a new instance on every read, with both Eol and Keywords null.
		/// </summary>
		public static TranslationParams Empty
		{
			get { return new TranslationParams(null, null); }
		}

		public string Eol
		{
			get { return eol; }
		}

		public Hashtable Keywords
		{
			get { return keywords; }
		}
	}

	public partial class RemoteSession : IDisposable
	{
		private ObjectPoolHandle<WorkerProcess> m_LockedWorker;

		private string m_RepositoryRootUrl;
		private string m_RelativePath;
		/// <summary>
		/// Counts LockWorker calls not yet matched by UnlockWorker; neither method checks the
		/// value, so unmatched calls can leave it above or below zero.
		/// </summary>
		private int m_LockCount;


		internal RemoteSession(
			ObjectPoolHandle<WorkerProcess> lockedWorker, 
			string repositoryRootUrl, string relativePath)
		{
			this.m_LockedWorker = lockedWorker;

			this.m_RepositoryRootUrl = repositoryRootUrl;
			this.m_RelativePath = relativePath;
			this.m_LockCount = 0;
		}

		/// <summary>
		/// Must come before Dispose, which sets the pooled handle to null, and each call needs one
		/// later UnlockWorker.
		/// </summary>
		public WorkerProcess LockWorker()
		{
			++m_LockCount;

			WorkerProcess worker = m_LockedWorker.Obj;
			GC.KeepAlive(this);

			return worker;
		}

		public void UnlockWorker()
		{
			--m_LockCount;
		}

		public string GetRepositoryRootUrl()
		{
			return m_RepositoryRootUrl;
		}

		public string GetRelativePath()
		{
			return m_RelativePath;
		}

        /// <summary>
        /// Ends the session on the worker (close_ra_session, 37; the worker answers one Int32) and
        /// gives the worker back to the pool. While a request still holds the worker locked it is
        /// disposed without the exchange, so the pool terminates it.
        /// </summary>
        private void ReleaseLockedWorker()
        {
            if (m_LockedWorker == null)
                return;

            // Example: a request that called LockWorker once and has not unlocked leaves the count
            // at 1, so no close request is written onto a stream that may be mid-exchange.
            if (m_LockCount == 0)
            {
                // Any failure in the exchange is swallowed, and Release is then skipped, leaving
                // only the Dispose below.
                try
                {
                    WorkerProcess worker = m_LockedWorker.Obj;
                    worker.WriteInt32(37);
                    worker.Flush();
                    worker.ReadInt32();

                    m_LockedWorker.Release();
                }
                catch (Exception)
                {
                }
            }

            m_LockedWorker.Dispose();
            m_LockedWorker = null;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseLockedWorker();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    public class ConflictVersion
    {
        public string RepoRelPath;
        public int Rev;
        public ConflictVersion()
        {
        }
    }

    public class TextConflictInformation
    {
        public string BasePath;
        public ConflictVersion BaseVersion;
        public string TheirsPath;
        public ConflictVersion TheirsVersion;
        public string MinePath;
        public string MineRepoRelPath;

        public TextConflictInformation()
        {
        }
    }
}
