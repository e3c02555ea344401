using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace PriveLix.Worker
{
    /// <summary>
    /// vsvnvswrk.exe: started by WorkerProcess with the run key, it serves the client's requests from
    /// stdin/stdout until Exit (0) or the end of the stream, and logs to
    /// %TEMP%/PriveLix/PriveLix-Worker-{start time}-{pid}.log (the path WorkerProcess.GetLogFilePath names).
    /// </summary>
    static class Program
    {
        const string RunKey = "64TEBS0Q0RP4727CML2E11";

        static StreamWriter log;
        static string logDir;

        static int Main(string[] args)
        {
            if (args.Length == 0 || args[0] != RunKey)
            {
                Console.Error.WriteLine("vsvnvswrk is started by PriveLix only.");
                return 1;
            }

            using (var self = Process.GetCurrentProcess())
            {
                DateTime t = self.StartTime;
                logDir = Path.Combine(Path.GetTempPath(), "PriveLix");
                Directory.CreateDirectory(logDir);
                log = new StreamWriter(Path.Combine(logDir, string.Format("PriveLix-Worker-{0:0000}-{1:00}-{2:00}-{3:00}{4:00}{5:00}-{6}.log",
                    t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second, self.Id))) { AutoFlush = true };
                Cancel.Prefix = Path.Combine(logDir, "PriveLix-Worker-" + self.Id + ".cancel-");
            }
            Log("started: " + string.Join(" ", args));

            Ipc.Open(Console.OpenStandardInput(), Console.OpenStandardOutput());
            var requests = Requests.Table();
            while (true)
            {
                int code;
                try
                {
                    code = Ipc.Int();
                }
                catch (EndOfStreamException)
                {
                    Log("client closed the pipe");
                    return 0;
                }
                if (code == 0)
                {
                    Log("exit");
                    return 0;
                }
                Action serve;
                if (!requests.TryGetValue(code, out serve))
                {
                    // The request's arguments cannot be skipped without knowing them: stop, the client reports the log.
                    Log("unknown request code " + code);
                    return 2;
                }
                Log("request " + code);
                Ipc.P = false;
                Svn.Reset();
                try
                {
                    serve();
                }
                catch (SvnFailure failure)
                {
                    Log("failed: " + failure.Chain[0].Code + " " + failure.Message);
                    Ipc.Fail(failure.Chain);
                }
                catch (Exception ex)
                {
                    Log("failed: " + ex);
                    Ipc.Fail(new List<SvnError> { new SvnError(200000, ex.Message) });
                }
                finally
                {
                    Cancel.Clear(Svn.CancelHandle);
                }
            }
        }

        public static void Log(string line) => log.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + line);
    }

    /// <summary>
    /// The cancel handle is a cancel id (ManagedSVN WorkerProcess.RegisterCancelEvent): the client
    /// cancels request id by creating %TEMP%/PriveLix/PriveLix-Worker-{worker pid}.cancel-{id}.
    /// </summary>
    static class Cancel
    {
        public static string Prefix;

        public static bool IsSet(long id) => id != 0 && File.Exists(Prefix + id);

        public static void Clear(long id)
        {
            if (id != 0)
                File.Delete(Prefix + id);
        }
    }
}
