// Stand-in for TortoiseSVN's TortoiseMerge.exe, which is not on this machine (PriveLix.TSVN runs it with
// /patchpath:"..." to apply a patch). It appends the arguments it was given, as one line
// "TortoiseMerge.exe <arg> <arg> ...", to the file named by the environment variable TORTOISE_STUB_LOG
// and exits with 0.
using System;
using System.IO;

namespace TortoiseMerge
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string log = Environment.GetEnvironmentVariable("TORTOISE_STUB_LOG");
            if (!string.IsNullOrEmpty(log))
                File.AppendAllText(log, "TortoiseMerge.exe " + string.Join(" ", args) + Environment.NewLine);
            return 0;
        }
    }
}
