/*
 * Computes a chunked diff of two sequences. Both sequences are first mapped to integer ids through
 * one shared TokenIdProvider, so items the comparer treats as equal get the same id in either
 * sequence. LcsAlgorithm then returns a linked list of matching runs, and GetDiff walks that list
 * to emit Modified and Common chunks that together cover both sequences in order.
 */
using System.Collections.Generic;

namespace PriveLix.Utils.DiffEngine
{
    public record DiffChunk
    {
        public DiffChunkType Type { get; set; }
        public int OriginalStart { get; set; }
        public int OriginalLength { get; set; }
        public int ModifiedStart { get; set; }
        public int ModifiedLength { get; set; }
    }

    public class Diff
    {
        private static int[] MakeTokens<T>(IReadOnlyCollection<T> arr, TokenIdProvider<T> provider)
        {
            var tokens = new int[arr.Count];
            var index = 0;
            foreach (var token in arr)
            {
                tokens[index] = provider.GetTokenId(token);
                ++index;
            }
            return tokens;
        }

        /// <summary>
        /// Example: original [a, b] and modified [a] give the runs (0, 0, len 1) and then the end
        /// marker (2, 1, len 0). In the order (OriginalStart, OriginalLength, ModifiedStart,
        /// ModifiedLength), the result is Common(0, 1, 0, 1) followed by Modified(1, 1, 1, 0).
        /// </summary>
        public static IReadOnlyList<DiffChunk> GetDiff<T>(IReadOnlyCollection<T> original, IReadOnlyCollection<T> modified,
            IDiffTokenComparer<T> tokenComparer)
        {
            var provider = new TokenIdProvider<T>(tokenComparer);
            var fileOtokens = MakeTokens(original, provider);
            var fileMtokens = MakeTokens(modified, provider);

            var lcs = LcsAlgorithm.GetLcs(fileOtokens, fileMtokens);

            var last_cO = 0;
            var last_cM = 0;

            var result = new List<DiffChunk>();

            for (; ; )
            {
                // A gap before the next run, on either side, becomes one Modified chunk; one of
                // its two lengths may be zero.
                if (last_cO < lcs.x || last_cM < lcs.y)
                    result.Add(new DiffChunk
                    {
                        Type = DiffChunkType.Modified,
                        OriginalStart = last_cO,
                        OriginalLength = lcs.x - last_cO,
                        ModifiedStart = last_cM,
                        ModifiedLength = lcs.y - last_cM
                    });

                // The last run is the zero-length marker at the ends of both sequences, so the
                // loop stops after emitting any trailing gap; two empty inputs give an empty list.
                if (lcs.len == 0)
                    break;

                result.Add(new DiffChunk
                {
                    Type = DiffChunkType.Common,
                    OriginalStart = lcs.x,
                    OriginalLength = lcs.len,
                    ModifiedStart = lcs.y,
                    ModifiedLength = lcs.len
                });

                last_cO = lcs.x + lcs.len;
                last_cM = lcs.y + lcs.len;

                lcs = lcs.link;
            }

            return result;
        }
    }
}
