/*
 * Source-control status values used as bit flags. Apart from INVALID, each value is zero or a
 * distinct power of two, so one status can combine several of them, and NOTCONTROLLED is zero.
 */
namespace PriveLix.VS
{
    public static class VsSccStatus
    {
        /// <summary>
        /// All 32 bits are set, so a mask test for any flag also matches INVALID.
        /// </summary>
        public const uint INVALID = 0xffffffff;
        public const uint NOTCONTROLLED = 0;
        public const uint CONTROLLED = 1;
        public const uint CHECKEDOUT = 2;
        public const uint OUTOTHER = 4;
        public const uint OUTEXCLUSIVE = 8;
        public const uint OUTMULTIPLE = 16;
        public const uint OUTOFDATE = 32;
        public const uint DELETED = 64;
        public const uint LOCKED = 128;
        public const uint MERGED = 256;
        public const uint SHARED = 512;
        public const uint PINNED = 1024;
        public const uint MODIFIED = 2048;
        public const uint OUTBYUSER = 4096;
        public const uint NOMERGE = 8192;
        public const uint RESERVED_1 = 16384;
        public const uint RESERVED_2 = 32768;
    }
}
