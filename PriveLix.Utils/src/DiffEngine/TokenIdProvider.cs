/*
 * Assigns dense integer ids, starting at 0, to tokens in order of first appearance, using the
 * given comparer as the dictionary's equality rule.
 */
using System.Collections.Generic;

namespace PriveLix.Utils.DiffEngine
{
    internal class TokenIdProvider<T>
    {
        private readonly Dictionary<T, int> tokenMap;
        private int nextTokenId;

        public TokenIdProvider(IDiffTokenComparer<T> tokenComparer)
        {
            tokenMap = new Dictionary<T, int>(tokenComparer);
            nextTokenId = 0;
        }

        public int GetTokenId(T token)
        {
            // A token equal to one seen before reuses that token's id.
            if (!tokenMap.TryGetValue(token, out var tokenId))
            {
                tokenMap.Add(token, nextTokenId);
                tokenId = nextTokenId;
                ++nextTokenId;
            }
            return tokenId;
        }
    }
}
