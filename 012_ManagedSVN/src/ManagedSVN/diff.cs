using System;
using em=ManagedSVN.Internal;

namespace ManagedSVN {
    public class Diff {
      public class DiffChunk {
        public enum ChunkType {
          Common = 0,
          DiffModified = 1,
          DiffLatest = 2,
          DiffCommon = 3,
          Conflict = 4
        }
        public ChunkType Type;
        public long OriginalStart;
        public long OriginalLength;
        public long ModifiedStart;
        public long ModifiedLength;
      }
    }
}
