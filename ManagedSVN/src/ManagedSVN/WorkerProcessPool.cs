using PriveLix.Utils;

namespace ManagedSVN
{
  /// <summary>
  /// Create and destroy worker processes
  /// </summary>
  public class WorkerProcessPoolTraits : IObjectPoolTraits<WorkerProcess>
  {
    public virtual WorkerProcess Create()
    {
      var process = new WorkerProcess();
      return process;
    }

    public virtual void Close(WorkerProcess process)
    {
      process.WriteInt32((int)ClientCommand.Exit);
      process.Flush();

      Terminate(process);
    }

    public virtual void Terminate(WorkerProcess process)
    {
      if (process != null)
      {
        process.Dispose();
      }
    }
  }

  /// <summary>
  /// Store a collection of worker processes
  /// </summary>
  public class WorkerProcessPool : ObjectPool<WorkerProcess>
  {
    public WorkerProcessPool() 
      : base(new WorkerProcessPoolTraits())
    {
    }
    
    /// <summary>
    /// Globally shared process pool
    /// </summary>
    public static WorkerProcessPool GlobalPool = null;
  }
}
