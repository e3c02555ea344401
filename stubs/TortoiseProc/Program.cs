// Stand-in for TortoiseSVN's TortoiseProc.exe, which is not on this machine (PriveLix.TSVN runs it with
// /command:<verb> /path:"..." or /pathfile:"..."). It appends the arguments it was given, as one line
// "TortoiseProc.exe <arg> <arg> ...", to the file named by the environment variable TORTOISE_STUB_LOG
// and exits with 0.
using System;
using System.IO;

namespace TortoiseProc
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string log = Environment.GetEnvironmentVariable("TORTOISE_STUB_LOG");
            if (!string.IsNullOrEmpty(log))
                File.AppendAllText(log, "TortoiseProc.exe " + string.Join(" ", args) + Environment.NewLine);
            return 0;
        }
    }
}
