/*
 * Exception for a worker process that exits abnormally, keeping its exit code and log path; the
 * message shows the code in hex, e.g. 255 as 0xFF.
 */
using System;

namespace PriveLix.Subversion
{
	public class WorkerProcessUnexpectedExitException : Exception
	{
		public int ExitCode { get; }
		public string LogFilePath { get; }

		public WorkerProcessUnexpectedExitException(int exitCode, string logFilePath, Exception innerException) : base(string.Format("PriveLix worker process has abnormally terminated with the exit code 0x{0:X}. For further details please check the logs in '%TEMP%\\PriveLix'.", exitCode), innerException)
		{
			this.ExitCode = exitCode;
			this.LogFilePath = logFilePath;
		}
	}
}
