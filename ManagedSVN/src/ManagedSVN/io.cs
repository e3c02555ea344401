using System.IO;
using PriveLix.Utils;

namespace ManagedSVN {
  /// <summary>
  /// I/O operations
  /// </summary>
  public class IO
  {
    /// <summary>
    /// Delete the file
    /// </summary>
    /// <param name="path">Path to the file to be deleted</param>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    public static void Remove(string path)
    {
      WorkerProcess worker = null;

      SvnException exception = null;
      using (ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire())
      {
        exception = null;
        worker = handle.Obj;
        // Normalize slashes
        path = Path.GetFullPath(path);

        // pass a command to the server
        worker.WriteInt32((int)ClientCommand.Remove);

        // write data
        worker.WriteString(path);

        // EOM
        worker.Flush();

        // server response
        ServerResponse response;
        response = (ServerResponse)worker.ReadInt32();

        switch (response)
        {
          case ServerResponse.Success:
            IO.ReadAndCheckSuccessTerminator(worker);
            handle.Release();
            break;
          case ServerResponse.ErrorOccured:
            exception = (SvnException)worker.ReadException();
            handle.Release(); // Success, since there are no more data on the server for us to read
            break;
          default:
            throw new UnknownIpcCodeException((int)response);
        }
      }

      if (exception != null)
      {
        throw exception;
      }
    }

    /// <summary>
    /// Renames a file on the repository
    /// </summary>
    /// <param name="from">Path to the file to be renamed</param>
    /// <param name="to">Path to the file after renaming</param>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    public static void Rename(string from, string to)
    {
      WorkerProcess worker = null;
      SvnException exception = null;
      using (ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire())
      {
        exception = null;
        worker = handle.Obj;
        // normalize slashes
        from = Path.GetFullPath(from);
        to = Path.GetFullPath(to);

        // pass a command to the server
        worker.WriteInt32((int)ClientCommand.Move);

        // write data
        worker.WriteString(from);
        worker.WriteString(to);

        // EOM
        worker.Flush();

        // server response
        ServerResponse response;
        response = (ServerResponse)worker.ReadInt32();

        switch (response)
        {
          case ServerResponse.Success:
            IO.ReadAndCheckSuccessTerminator(worker);
            handle.Release();
            break;
          case ServerResponse.ErrorOccured:
            exception = (SvnException)worker.ReadException();
            handle.Release(); // Success, since there are no more data on the server for us to read
            break;
          default:
            throw new UnknownIpcCodeException((int)response);
        }
      }

      if (exception != null)
      {
        throw exception;
      }
    }

    /// <summary>
    /// Helper method that reads 4 bytes from the stream and checks that they represent
    /// the correct 'success terminator', used in ipc response processing
    /// </summary>
    /// <param name="worker">Worker process the response is read from</param>
    private static void ReadAndCheckSuccessTerminator(WorkerProcess worker)
    {
      var end = (ServerResponse)worker.ReadInt32();
      if (end != ServerResponse.EndSuccessResponse)
      {
        throw new UnknownIpcCodeException((int)end);
      }
    }
  }
}
