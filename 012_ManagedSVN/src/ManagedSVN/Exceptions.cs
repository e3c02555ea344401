using System;

namespace ManagedSVN
{
    public class WorkerProcessUnexpectedExitException : Exception
    {
        public int ExitCode;
        public string LogFilePath;
    }

    public class UnknownIpcCodeException : Exception
    {
        public int Code;
    }
}
