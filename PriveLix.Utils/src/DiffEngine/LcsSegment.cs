/*
 * Holds two integer positions and a length, chainable through link to another segment.
 */
namespace PriveLix.Utils.DiffEngine
{
    public class LcsSegment
    {
        public int x = 0;
        public int y = 0;
        public int len = 0;
        public LcsSegment link = null;
    }
}
