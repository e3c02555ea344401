/*
 * Pools worker processes. The traits class tells the generic pool how to create, close and
 * terminate a WorkerProcess, and WorkerProcessPool ties these traits to the pool. The flag given
 * at construction is passed to each process it creates.
 */
using PriveLix.Utils;

namespace PriveLix.Subversion
{
	public class WorkerProcessPoolTraits : IObjectPoolTraits<WorkerProcess>
	{
		private readonly bool isAspNetHackEnabled;

		public WorkerProcessPoolTraits(bool isAspNetHackEnabled)
		{
			this.isAspNetHackEnabled = isAspNetHackEnabled;
		}

		public virtual WorkerProcess Create()
		{
			return new WorkerProcess(isAspNetHackEnabled);
		}

		public virtual void Close(WorkerProcess process)
		{
			// Writes a zero integer and flushes it to the process before disposing; Terminate
			// disposes without sending it.
			process.WriteInt32(0);
			process.Flush();

			process.Dispose();
		}

		// destroy the worker process
		public virtual void Terminate(WorkerProcess process)
		{
			process.Dispose();
		}
	}

	public sealed class WorkerProcessPool : ObjectPool<WorkerProcess>
	{
		// default pool instance in easy-to-access place
		static public WorkerProcessPool GlobalPool = null;

		public WorkerProcessPool(bool isAspNetHackEnabled) : base(new WorkerProcessPoolTraits(isAspNetHackEnabled))
		{
		}
	}
}
