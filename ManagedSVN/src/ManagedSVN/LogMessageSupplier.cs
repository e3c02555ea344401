using System;

namespace ManagedSVN
{
	/// <summary>
	/// Helper class for IDisposable pattern implementation.
	/// </summary>
	internal class LogMessageSupplier : IDisposable
	{
		private Client client;
		private String message;

		public LogMessageSupplier(Client client, String message)
		{
			this.client = client;
			this.message = message;
			this.client.LogMessage += new LogMessageCallback(this.OnLogMessage);
		}
		
		// The bulk of the clean-up code is implemented in Dispose(bool)
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// free other managed objects that implement
				// IDisposable only
				if (client != null)
				{
					client.LogMessage -= new LogMessageCallback(this.OnLogMessage);
					client = null;
				}
			}
		}

		#region IDisposable Members

		public virtual void Dispose()
		{
			Dispose(true);
		}

		#endregion

		private void OnLogMessage(out String msg)
		{
			msg = message;
		}

		public void kk()
		{
			GC.SuppressFinalize(this);
		}
	}
}
