/*
 * Pairs two line-data cursors, original and changed, with an end-of-line flag as shared mutable
 * state.
 */
namespace ManagedSVN.c
{
    class TokensHolder
    {
        public int current;
        public int total;
        public Client.LineData[] strings;

        public TokensHolder(Client.LineData[] s)
        {
            // A null array throws here when Length is read.
            current = 0; total = s.Length; strings = s;
        }
    }

    class CallbackHolder
    {
        public bool compareEol;
        public TokensHolder original;
        public TokensHolder changed;
    }
}
