/*
 * Finds matching runs between two integer sequences by advancing, pass by pass, the
 * furthest-reaching point on each diagonal of the edit grid. fp slot i + N + 1 holds the diagonal
 * with x - y = (M - N) - i. Each point carries the chain of runs that led to it, newest first. The
 * search stops once the diagonal containing (M, N) reaches y == N; an end marker is then added and
 * the chain is reversed.
 */
namespace PriveLix.Utils.DiffEngine
{
    using System;

    public class LcsAlgorithm
    {
        public class LcsSegment
        {
            public Int32 x;
            public Int32 y;
            public Int32 len;
            public LcsSegment link;
        }

        private class SnakeState
        {
            public Int32 x;
            public Int32 y;
            public LcsSegment lcs;
        }

        private readonly Int32[] A;
        private readonly Int32[] B;
        private readonly Int32 M;
        private readonly Int32 N;
        private SnakeState[] fp;

        private static LcsSegment ReverseLcs(LcsSegment lcs)
        {
            LcsSegment rlcs = null;

            for (; lcs != null;)
            {
                var tlcs = lcs.link;
                lcs.link = rlcs;
                rlcs = lcs;
                lcs = tlcs;
            }

            return rlcs;
        }

        private void Snake(Int32 k)
        {
            SnakeState prev = fp[k - 1];
            SnakeState next = fp[k + 1];

            Int32 x;
            Int32 y;
            LcsSegment lcs;

            // Either adds one to y coming from diagonal k - 1 or adds one to x coming from k + 1,
            // whichever gives the larger y; when both give the same y, k + 1 is used.
            if (prev.y >= next.y)
            {
                x = prev.x;
                y = prev.y + 1;
                lcs = prev.lcs;
            }
            else
            {
                x = next.x + 1;
                y = next.y;
                lcs = next.lcs;
            }

            var savedX = x;
            var savedY = y;

            for (; x < M && y < N && A[x] == B[y]; x++, y++)
            {
                // skipping all the equal tokens
            }

            // Only a non-empty run of equal tokens adds a segment, and it is linked in front of
            // the inherited chain.
            if (x > savedX)
                lcs = new LcsSegment {x = savedX, y = savedY, len = x - savedX, link = lcs};

            fp[k].x = x;
            fp[k].y = y;
            fp[k].lcs = lcs;
        }

        private LcsAlgorithm(Int32[] A, Int32[] B)
        {
            this.A = A;
            this.B = B;
            this.M = A.Length;
            this.N = B.Length;
        }

        private LcsSegment DoGetLcs()
        {
            var D = M - N;
            // M + N + 3 slots cover every diagonal (slots 1 to M + N + 1), plus one neighbour
            // beyond each end that Snake reads.
            var P = M + N + 3;
            var delta = N + 1;

            fp = new SnakeState[P];
            for (var i = 0; i < P; i++)
            {
                // Setting y to -1 makes the first Snake on the start diagonal begin at (0, 0).
                fp[i] = new SnakeState {x = 0, y = -1, lcs = null};
            }

            Int32 p;

            for (p = 0; ; p++)
            {
                // Negative diagonals are processed upward and the rest downward, so each Snake
                // reads a neighbour already updated in this pass, and slot delta sees both of its
                // neighbours updated.
                var minK = (D < 0 ? D : 0) - p;
                for (var i = minK; i < 0; i++)
                {
                    Snake(i + delta);
                }

                var maxK = (D > 0 ? D : 0) + p;
                for (var i = maxK; i >= 0; i--)
                {
                    Snake(i + delta);
                }

                if (fp[delta].y == N)
                    break;
            }

            var lcs = fp[delta].lcs;
            lcs = new LcsSegment {x = M, y = N, len = 0, link = lcs};

            lcs = ReverseLcs(lcs);

            return lcs;
        }

        public static LcsSegment GetLcs(Int32[] A, Int32[] B)
        {
            var algorithm = new LcsAlgorithm(A, B);
            return algorithm.DoGetLcs();
        }
    }
}
