using System;
using System.Diagnostics;
using System.IO;

namespace PriveLix.Utils
{
    /// <summary>
    /// A child process that talks with its parent through its standard input and output.
    /// </summary>
    public sealed class ChildProcess : IDisposable
    {
        private Process process;

        public void Start(string path, string arguments, string workingDirectory)
        {
            var startInfo = new ProcessStartInfo(path, arguments)
            {
                WorkingDirectory = workingDirectory,
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };

            process = Process.Start(startInfo);
        }

        public Stream StdIn
        {
            get { return process.StandardInput.BaseStream; }
        }

        public Stream StdOut
        {
            get { return process.StandardOutput.BaseStream; }
        }

        /// <summary>
        /// The process handle, the target of Win32.DuplicateHandle. Where there is no kernel32 (Mono on
        /// Linux) a handle cannot enter another process, and Win32.DuplicateHandle takes the process id.
        /// </summary>
        public IntPtr Handle
        {
            get { return Win32.IsWindows ? process.Handle : new IntPtr(process.Id); }
        }

        public int Id
        {
            get { return process.Id; }
        }

        public bool HasExited
        {
            get { return process.HasExited; }
        }

        public int ExitCode
        {
            get { return process.ExitCode; }
        }

        public DateTime GetStartTime()
        {
            return process.StartTime;
        }

        public void Dispose()
        {
            if (process != null)
            {
                process.Dispose();
                process = null;
            }
        }
    }
}
