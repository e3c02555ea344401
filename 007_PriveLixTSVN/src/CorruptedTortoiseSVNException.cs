using System;


namespace PriveLix.TSVN
{
    public class CorruptedTortoiseSVNException : Exception
    {
        public CorruptedTortoiseSVNException() : base("TortoiseSVN installation is corrupted.")
        {
        }
    }
}
