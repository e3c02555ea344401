using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Debugger = System.Diagnostics.Debugger;
using PriveLix.Utils;

namespace PriveLix.Subversion
{
	public sealed class WorkerProcess : IDisposable
	{
		private const uint DUPLICATE_SAME_ACCESS = 2;

		private readonly bool isAspNetHackEnabled;

		private Utils.ChildProcess proc;
		private BinaryWriter writer;
		private BinaryReader reader;

		private readonly string tmpDir;

		static private string TryGetTempPath()
		{
			try
			{
				return Path.GetTempPath();
			}
			catch
			{
				// it can happen due to misconfigured TEMP or TMP directory in registry
			}

			return null;
		}

		public WorkerProcess(bool isAspNetHackEnabled)
		{
			this.isAspNetHackEnabled = isAspNetHackEnabled;

			proc = new ChildProcess();

			string dir = AssemblyUtils.GetAssemblyBaseDirectory(this.GetType().Assembly);
			string path;

			switch (RuntimeInformation.ProcessArchitecture)
			{
			case Architecture.X64:
				{
					path = Path.Combine(dir, "x64", "vsvnvswrk.exe");
					break;
				}

			case Architecture.Arm64:
				{
					path = Path.Combine(dir, "ARM64", "vsvnvswrk.exe");
					break;
				}

			default:
				throw new Exception(string.Format("Cannot start the worker process for an unsupported platform architecture ('{0}').", RuntimeInformation.ProcessArchitecture));
			}

			proc.Start(path, GetRunArguments(), dir);

			this.tmpDir = TryGetTempPath();

			this.writer = new BinaryWriter(proc.StdIn);
			this.reader = new BinaryReader(new BufferedStream(proc.StdOut, 4096));
		}

		public IntPtr DuplicateHandle(SafeHandle sourceHandle)
		{
			try
			{
				IntPtr srcProc = Win32.GetCurrentProcess();
				return Win32.DuplicateHandle(srcProc, sourceHandle.DangerousGetHandle(), proc.Handle, 0, false, DUPLICATE_SAME_ACCESS);
			}
			catch (Exception ex)
			{
				throw new Exception("Unable to duplicate the event handle for the worker process", ex);
			}
		}

		public void WriteString(string val)
		{
			if (val == null)
			{
				DoWriteInt32(-1);
				return;
			}

			byte[] data = Encoding.UTF8.GetBytes(val);
			DoWriteInt32(data.Length);
			DoWriteByteArray(data);
		}

		public void WriteStringArray(string[] val)
		{
			// Pass array size first
			if (val == null)
			{
				this.WriteInt32(-1);
				return;
			}

			this.WriteInt32(val.Length);

			// Write array contents
			for (int i = 0; i < val.Length; ++i)
				this.WriteString(val[i]);
		}

		public void WriteStringDictionary(Dictionary<string, string> htable)
		{
			if (htable == null)
			{
				this.WriteInt32(-1);
				return;
			}

			this.WriteInt32(htable.Count);
			foreach(KeyValuePair<string, string> pair in htable)
			{
				string key = pair.Key;
				string val = pair.Value;

				this.WriteString(key);
				this.WriteString(val);
			}
		}

		public void WriteInt32(int val)
		{
			DoWriteInt32(val);
		}

		public void WriteUInt32(uint val)
		{
			DoWriteUInt32(val);
		}

		public void WriteInt64(long val)
		{
			DoWriteInt64(val);
		}

		public void WriteHandle(IntPtr val)
		{
			this.WriteInt64(val.ToInt64());
		}

		public void WriteBool(bool val)
		{
			this.WriteInt32(val ? 1 : 0);
		}

		public void WriteByte(byte val)
		{
			try
			{
				this.writer.Write(val);
			}
			catch(Exception ex)
			{
				throw this.CreateProcessUnexpectedExitException(ex);
			}
		}

		public void WriteTristate(bool? val)
		{
			if (val.HasValue)
				this.WriteInt32(val.Value ? 1 : 0);
			else
				this.WriteInt32(-1);
		}

		public string ReadString()
		{
			int len = DoReadInt32();

			if (len == 0)
				return String.Empty;
			if (len < 0)
				return null;

			byte[] data = DoReadByteAray(len);
			return Encoding.UTF8.GetString(data);
		}

		public int ReadInt32()
		{
			return DoReadInt32();
		}

		public int[] ReadInt32Array()
		{
			int count = this.ReadInt32();
			if (count < 0)
				return null;

			int[] vals = new int[count];
			for (int i = 0; i < count; ++i)
				vals[i] = DoReadInt32();

			return vals;
		}

		public long ReadInt64()
		{
			return DoReadInt64();
		}

		public bool ReadBool()
		{
			return (DoReadInt32() != 0);
		}

		public byte[] ReadBytes(int len)
		{
			return DoReadByteAray(len);
		}

		public string[] ReadStringArray()
		{
			int count = this.ReadInt32();
			if (count < 0)
				return null;

			string[] values = new string[count];
			for (int i = 0; i < count; ++i)
				values[i] = this.ReadString();

			return values;
		}

		public Dictionary<string, string> ReadStringDictionary()
		{
			int count = this.ReadInt32();
			if (count < 0)
				return null;

			Dictionary<string, string> htable = new Dictionary<string, string>();

			for(int i = 0; i < count; ++i)
			{
				string key = this.ReadString();
				string val = this.ReadString();

				htable.Add(key, val);
			}

			return htable;
		}

		private SvnError ReadError()
		{
			int    code = this.ReadInt32();
			string message = this.ReadString();

			return new SvnError(code, message);
		}

		public Exception ReadException()
		{
			List<SvnError> errors = new List<SvnError>();

			SvnError err = this.ReadError();
			for (; ; )
			{
				bool gotNext = this.ReadBool();
				if (!gotNext)
					break;

				SvnError subError = this.ReadError();
				errors.Add(subError);
			}

			string logFilePath;
			try
			{
				logFilePath = this.GetLogFilePath();
			} catch (Exception)
			{
				logFilePath = null;
			}

			return SvnException.Create(err, errors, logFilePath);
		}

		public void Flush()
		{
			DoFlush();
		}

		#region IDisposable members

		public void Dispose()
		{
			if (writer != null)
			{
				writer.Dispose();
				writer = null;
			}

			if (reader != null)
			{
				reader.Dispose();
				reader = null;
			}

			if (proc != null)
			{
				proc.Dispose();
				proc = null;
			}
		}

		#endregion

		public string GetLogFilePath()
		{
			// the log file name
			// %TEMP%\PriveLix\PriveLix-Worker-{YYYY}-{MM}-{DD}-{HH}{MM}{SS}-{PID}.log
			if (tmpDir != null)
			{
				DateTime time = proc.GetStartTime();
				string fileName = string.Format("PriveLix-Worker-{0:0000}-{1:00}-{2:00}-{3:00}{4:00}{5:00}-{6}.log", time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, proc.Id);
				return Path.Combine(tmpDir, "PriveLix", fileName);
			}

			return null;
		}

		private bool IsDebuggerPresent()
		{
#if _DEBUG
			return Debugger.IsAttached;
#else
			return false;
#endif
		}

		private string GetRunArguments()
		{
			string[] startArgs = {
				"64TEBS0Q0RP4727CML2E11",
				" ", (IsDebuggerPresent() ? "true" : "false"),
				" ", (isAspNetHackEnabled ? "true" : "false") };

			return string.Concat(startArgs);
		}

		private Exception CreateProcessUnexpectedExitException(Exception ex)
		{
			if (!proc.HasExited)
				return ex;

			string logFilePath;
			try
			{
				logFilePath = GetLogFilePath();
			}
			catch(Exception)
			{
				logFilePath = null;
			}

			return new WorkerProcessUnexpectedExitException(proc.ExitCode, logFilePath, ex);
		}

		private void DoWriteInt32(Int32 val)
		{
			try
			{
				this.writer.Write(val);
			}
			catch(Exception ex)
			{
				throw CreateProcessUnexpectedExitException(ex);
			}
		}

		private void DoWriteUInt32(UInt32 val)
		{
			try
			{
				this.writer.Write(val);
			}
			catch (Exception ex)
			{
				throw CreateProcessUnexpectedExitException(ex);
			}
		}

		private void DoWriteInt64(Int64 val)
		{
			try
			{
				this.writer.Write(val);
			}
			catch(Exception ex)
			{
				throw CreateProcessUnexpectedExitException(ex);
			}
		}

		private void DoWriteByteArray(byte[] val)
		{
			try
			{
				this.writer.Write(val);
			}
			catch(Exception ex)
			{
				throw CreateProcessUnexpectedExitException(ex);
			}
		}

		private int DoReadInt32()
		{
			try
			{
				return this.reader.ReadInt32();
			}
			catch(Exception ex)
			{
				throw CreateProcessUnexpectedExitException(ex);
			}
		}

		private long DoReadInt64()
		{
			try
			{
				return this.reader.ReadInt64();
			}
			catch(Exception ex)
			{
				throw CreateProcessUnexpectedExitException(ex);
			}
		}

		private byte[] DoReadByteAray(int len)
		{
			try
			{
				byte[] ret = this.reader.ReadBytes(len);
				if (ret.Length < len)
				{
					throw new EndOfStreamException();
				}
				return ret;
			}
			catch(Exception ex)
			{
				throw CreateProcessUnexpectedExitException(ex);
			}
		}

		private void DoFlush()
		{
			try
			{
				this.writer.Flush();
			}
			catch(Exception ex)
			{
				throw CreateProcessUnexpectedExitException(ex);
			}
		}
	}

	public static class WorkerProcessExtensions
	{
		public static T ReadOptional<T>(this WorkerProcess worker, Func<WorkerProcess, T> readFunc) where T : class
		{
			bool exists = worker.ReadBool();
			if (exists)
				return readFunc(worker);

			return null;
		}
	}
}
