/*
 * Wraps the pipe to a worker child process in typed write and read calls that all use one binary
 * format. Every integer, bool, length and count is a 4-byte Int32. A string is a byte-length
 * prefix followed by UTF-8 bytes, and -1 stands for a null string, array or table. The composite
 * calls are built on private Do* helpers, which pass every stream failure through
 * CreateProcessUnexpectedExitException so that the error can name the worker's exit code and log
 * file. The stream carries no type tags, so reads must follow the worker's write order exactly,
 * and an error reply is rebuilt from a chain of code/message entries into nested SvnException
 * objects.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

namespace ManagedSVN
{
    public class WorkerProcess : IDisposable
    {
        private PriveLix.Utils.ChildProcess    proc;
        private BinaryWriter            writer;
        private BinaryReader            reader;

        /// <summary>
        /// Temp folder that holds the worker's log; while it is null, GetLogFilePath returns null
        /// and error reports carry no log path.
        /// </summary>
        private string                  tmpDir;

        /// <summary>
        /// Starts the worker: x64\vsvnvswrk.exe (ARM64\vsvnvswrk.exe on Arm) beside this assembly,
        /// with the run arguments and this assembly's folder as working directory.
        /// </summary>
        public WorkerProcess()
        {
            proc=new PriveLix.Utils.ChildProcess();

            string  dir=GetAssemblyLocation();
            string  path;
            switch(RuntimeInformation.ProcessArchitecture)
            {
                case Architecture.X64:
                    path=Path.Combine(dir,"x64","vsvnvswrk.exe");
                    break;
                case Architecture.Arm64:
                    path=Path.Combine(dir,"ARM64","vsvnvswrk.exe");
                    break;
                default:
                    throw new Exception(String.Format("Cannot start the worker process for an unsupported platform architecture ('{0}').",RuntimeInformation.ProcessArchitecture));
            }

            proc.Start(path,GetRunArguments(),dir);

            try
            {
                tmpDir=Path.GetTempPath();
            }
            catch(Exception)
            {
                // A misconfigured TEMP or TMP leaves tmpDir null, so errors carry no log path.
            }

            writer=new BinaryWriter(proc.StdIn);
            reader=new BinaryReader(new BufferedStream(proc.StdOut,4096));
        }

        /// <summary>
        /// Copies a handle of this process into the worker's handle table, so the returned value is
        /// only meaningful inside the worker and is meant to be sent with WriteHandle. Any failure
        /// is rethrown with a fixed message and the cause as inner exception.
        /// </summary>
        public IntPtr DuplicateHandle(IntPtr sourceHandle)
        {
            try
            {
                using (System.Diagnostics.Process currProcess = System.Diagnostics.Process.GetCurrentProcess())
                {
                    IntPtr dupHandle = PriveLix.Utils.Win32.DuplicateHandle
                        (
                            currProcess.Handle,
                            sourceHandle,
                            proc.Handle,
                            0u,
                            false,
                            2u
                        );
                    // Keeps this instance reachable until the native call has returned; the same
                    // call ends many methods below for the same reason.
                    GC.KeepAlive(this);
                    return dupHandle;
                }
            }
            catch (Exception ex)
            {
                throw new System.Exception("Unable to duplicate the event handle for the worker process", ex);
            }
        }

        public void WriteString(string val)
        {
            // Null goes out as length -1 with no bytes, so the reader can tell it apart from an
            // empty string, which is length 0.
            if(val==null)
            {
                DoWriteInt32(-1);
            }
            else
            {
                // The prefix counts UTF-8 bytes, not characters: "é" is one character but gives a
                // length of 2.
                byte[]  bytes=System.Text.Encoding.UTF8.GetBytes(val);
                DoWriteInt32(bytes.Length);
                DoWriteByteArray(bytes);
            }
        }

        public void WriteStringArray(string[] val)
        {
            if(val==null)
            {
                DoWriteInt32(-1);
            }
            else
            {
                // After the count, each element goes through WriteString, so null elements are
                // allowed and are sent as -1.
                DoWriteInt32(val.Length);
                for(int i=0;i<val.Length;i++)
                {
                    WriteString(val[i]);
                }
            }
        }

        public void WriteStringHashtable(Hashtable htable)
        {
            if(htable==null)
            {
                DoWriteInt32(-1);
            }
            else
            {
                // The count is written before any entry, and each entry follows as a key string
                // then a value string; a key or value that is not a string makes the cast throw
                // after the count has already been sent.
                int count=htable.Count;
                DoWriteInt32(count);
                foreach(DictionaryEntry sp in htable)
                {
                    string  key=(string)sp.Key;
                    string  val=(string)sp.Value;

                    WriteString(key);
                    WriteString(val);
                }
            }
            GC.KeepAlive(this);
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
            // Handles travel as a 4-byte Int32; ToInt32 throws OverflowException for a value
            // outside that range.
            int v=val.ToInt32();
            DoWriteInt32(v);
            GC.KeepAlive(this);
        }

        public void WriteBool([MarshalAs(UnmanagedType.U1)]bool val)
        {
            // A bool takes a full Int32, 1 or 0; ReadBool treats any nonzero value as true.
            int v=val ? (int)1 : (int)0;
            DoWriteInt32(v);
        }

        public void WriteByte(byte val)
        {
            try
            {
                // A single raw byte with no length prefix, unlike every other value written here.
                writer.Write(val);
            }
            catch(Exception ex)
            {
                throw CreateProcessUnexpectedExitException(ex);
            }
        }

        public string ReadString()
        {
            int len=DoReadInt32();
            // Zero returns without reading further, so an empty string uses only the 4-byte
            // prefix; any negative length means null.
            if(len==0)
            {
                return String.Empty;
            }
            if(len<0)
            {
                return null;
            }

            System.Text.Encoding enc=System.Text.Encoding.UTF8;
            byte[]  bytes=DoReadByteAray(len);
            string  str=enc.GetString(bytes);
            GC.KeepAlive(this);
            return str;
        }

        public int ReadInt32()
        {
            return DoReadInt32();
        }

        public long ReadInt64()
        {
            return DoReadInt64();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ReadBool()
        {
            int v=DoReadInt32();
            return (v!=0 ? true : false);
        }

        public string[] ReadStringArray()
        {
            int len=DoReadInt32();
            if(len<0)
            {
                return null;
            }

            // A count of 0 gives an empty array rather than null.
            string[]    arr=new string[len];
            for(int i=0;i<len;i++)
            {
                arr[i]=ReadString();
            }
            return arr;
        }

        public Hashtable ReadStringHashtable()
        {
            int count=DoReadInt32();
            if(count<0)
            {
                return null;
            }

            Hashtable   h=new Hashtable();
            for(int i=0;i<count;i++)
            {
                string  key=ReadString();
                string  val=ReadString();
                // Hashtable.Add throws ArgumentException on a duplicate key and
                // ArgumentNullException if a key arrives as null (-1).
                h.Add(key,val);
            }
            GC.KeepAlive(this);
            return h;
        }

        /// <summary>
        /// One entry of an error reply, held until the whole chain has been read.
        /// </summary>
        private class ErrInfo
        {
            public int                  aprErr;
            public string               msg;
        }

        public SvnException ReadException()
        {
            ArrayList   infos=new ArrayList();
            bool        hasNext;
            do
            {
                // Each entry is a code, a message and a continuation flag; the loop stops at the
                // first entry whose flag is zero.
                int         aprErr=DoReadInt32();
                string      msg=ReadString();
                hasNext=(DoReadInt32() != 0 ? true : false);
                ErrInfo     ei=new ErrInfo();
                ei.aprErr=aprErr;
                ei.msg=msg;
                infos.Add(ei);
            }
            while(hasNext);
            // Worked example: entries sent as A, B, C become C, B, A. C is built first with null,
            // B is built with C passed in, and A is built with B, so the first entry sent is the
            // one returned.
            infos.Reverse();

            SvnException    svnEx=null;
            string          logFilePath=null;
            try
            {
                // The lookup is guarded so that a failure here cannot replace the worker's own
                // error; the chain then carries a null path.
                logFilePath=GetLogFilePath();
            }
            catch(Exception)
            {
                logFilePath=null;
            }
            for(int i=0;i<infos.Count;i++)
            {
                ErrInfo ei=(ErrInfo)infos[i];
                svnEx=new SvnException(ei.aprErr,ei.msg,svnEx,logFilePath);
            }
            GC.KeepAlive(this);
            return svnEx;
        }

        public void Flush()
        {
            DoFlush();
        }

        private void DisposeResources()
        {
            // Each member is set to null after disposal, so a second Dispose does nothing.
            if(writer!=null)
            {
                writer.Dispose();
                writer=null;
            }
            if(reader!=null)
            {
                reader.Dispose();
                reader=null;
            }
            if(proc!=null)
            {
                proc.Dispose();
                proc=null;
            }
        }

        public string GetLogFilePath()
        {
            if(tmpDir!=null)
            {
                // The name is the worker's start time to the second (year as four digits, the
                // other parts as two) followed by its process id, inside a fixed subfolder of
                // tmpDir. The path is only computed; nothing checks that the file exists.
                DateTime    startTime=proc.GetStartTime();
                string      logFileName=String.Format
                    (
                        "PriveLix-Worker-{0:0000}-{1:00}-{2:00}-{3:00}{4:00}{5:00}-{6}.log",
                        startTime.Year,
                        startTime.Month,
                        startTime.Day,
                        startTime.Hour,
                        startTime.Minute,
                        startTime.Second,
                        proc.Id
                    );
                string      logDirPath=Path.Combine(tmpDir,"PriveLix");
                string      logFilePath=Path.Combine(logDirPath,logFileName);
                GC.KeepAlive(this);
                return logFilePath;
            }
            GC.KeepAlive(this);
            return null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsDebuggerPresent()
        {
            // Always false here.
            return false;
        }

        protected string GetRunArguments()
        {
            // Builds three space-separated tokens: a fixed mode token, a debug flag that is always
            // "false", and "true" or "false" from MSVN.IsAspNetHackEnabled.
            string  mode="64TEBS0Q0RP4727CML2E11";
            string  debugFlag="false";
            string  aspNetFlag=MSVN.IsAspNetHackEnabled ? "true" : "false";
            string  args=mode+" "+debugFlag+" "+aspNetFlag;
            GC.KeepAlive(this);
            return args;
        }

        private string GetAssemblyLocation()
        {
            // CodeBase is a URI; LocalPath turns it into a file-system path, and the assert runs
            // only in debug builds.
            Uri asmUri=new Uri(this.GetType().Assembly.CodeBase);
            System.Diagnostics.Debug.Assert(asmUri.IsFile);
            string  asmLoc=Path.GetDirectoryName(asmUri.LocalPath);
            GC.KeepAlive(this);
            return asmLoc;
        }

        private Exception CreateProcessUnexpectedExitException(Exception ex)
        {
            // While the worker is still running, the original exception is returned unchanged.
            // Only after the worker has exited is the cause wrapped with the exit code and log
            // path.
            if(!proc.HasExited)
            {
                GC.KeepAlive(this);
                return ex;
            }

            string  logFilePath=null;
            try
            {
                logFilePath=GetLogFilePath();
            }
            catch(Exception)
            {
                logFilePath=null;
            }

            Exception   newEx=new WorkerProcessUnexpectedExitException
                (
                    proc.ExitCode,
                    logFilePath,
                    ex
                );
            GC.KeepAlive(this);
            return newEx;
        }

        /// <summary>
        /// Every Do* helper follows this pattern: any stream exception is passed through the exit
        /// check before it is thrown, so a dead worker shows up as
        /// WorkerProcessUnexpectedExitException.
        /// </summary>
        private void DoWriteInt32(int val)
        {
            try
            {
                writer.Write(val);
            }
            catch(Exception ex)
            {
                throw CreateProcessUnexpectedExitException(ex);
            }
        }

        private void DoWriteUInt32(uint val)
        {
            try
            {
                writer.Write(val);
            }
            catch(Exception ex)
            {
                throw CreateProcessUnexpectedExitException(ex);
            }
        }

        private void DoWriteInt64(long val)
        {
            try
            {
                writer.Write(val);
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
                writer.Write(val);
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
                int ret=reader.ReadInt32();
                GC.KeepAlive(this);
                return ret;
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
                long    ret=reader.ReadInt64();
                GC.KeepAlive(this);
                return ret;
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
                // The length comes from the worker's own prefix, which ReadString has already
                // checked to be positive.
                byte[]  ret=reader.ReadBytes(len);
                if(ret.Length<len)
                {
                    throw new EndOfStreamException();
                }
                GC.KeepAlive(this);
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
                // Passes the writer's buffered bytes on to the underlying stream.
                writer.Flush();
            }
            catch(Exception ex)
            {
                throw CreateProcessUnexpectedExitException(ex);
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            // Only managed wrappers are held, so a call with disposing false does nothing.
            if(disposing)
            {
                DisposeResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Dispose has already released everything, so the finalizer is skipped.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
