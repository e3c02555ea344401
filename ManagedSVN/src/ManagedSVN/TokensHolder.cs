/*
 * Holds the line arrays of two texts being compared, each with a read position, and whether line
 * endings count when comparing lines.
 */
namespace ManagedSVN
{
    #region Internal classes
    internal class TokensHolder
    {
        public int current;
        public int total;
        public Client.LineData[] strings;

        public TokensHolder(Client.LineData[] s)
        {
            this.current = 0;
            // Caches the array length; a null array throws here.
            this.total = s.Length;
            this.strings = s;
        }
    }

    internal class CallbackHolder
    {
        public bool compareEol;
        public TokensHolder original;
        public TokensHolder changed;
    }
    #endregion
}
