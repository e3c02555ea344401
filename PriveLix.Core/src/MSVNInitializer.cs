/*
 * Pairs MSVN.Initialize at construction with one MSVN.Terminate on the first Dispose; later
 * Dispose calls do nothing.
 */
using PriveLix.Subversion;

namespace PriveLix.Core
{
	internal sealed class MSVNInitializer : System.IDisposable
	{
		private bool disposed;

		public MSVNInitializer()
		{
			this.disposed = false;
			MSVN.Initialize();
		}

		public void Dispose()
		{
			if (!this.disposed)
			{
				this.disposed = true;
				MSVN.Terminate();
			}
		}
	}
}
