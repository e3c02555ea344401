/*
 * Thrown when the registry lacks the TortoiseProc or TortoiseMerge path the client needs.
 */
using System;


namespace PriveLix.TSVN
{
    public class CorruptedTortoiseSvnException : Exception
    {
        public CorruptedTortoiseSvnException() : base("TortoiseSVN installation is corrupted.")
        {
        }
    }
}
