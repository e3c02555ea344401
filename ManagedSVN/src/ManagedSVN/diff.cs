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

      /// <summary>
      /// Two-way diff of two token sequences (for example the lines of two texts): the chunks in
      /// order, Common where both hold the same tokens and DiffModified where tokens of the
      /// original are replaced by tokens of the modified sequence (either part may be empty).
      /// </summary>
      public static DiffChunk[] GetDiff(object[] original, object[] modified, IDiffTokenComparer comparer) {
        var chunks = PriveLix.Utils.DiffEngine.Diff.GetDiff(original, modified, new TokenComparer(comparer));
        DiffChunk[] result = new DiffChunk[chunks.Count];
        for (int i = 0; i < chunks.Count; i++) {
          DiffChunk chunk = new DiffChunk();
          chunk.Type = chunks[i].Type == PriveLix.Utils.DiffEngine.DiffChunkType.Common ? DiffChunk.ChunkType.Common : DiffChunk.ChunkType.DiffModified;
          chunk.OriginalStart = chunks[i].OriginalStart;
          chunk.OriginalLength = chunks[i].OriginalLength;
          chunk.ModifiedStart = chunks[i].ModifiedStart;
          chunk.ModifiedLength = chunks[i].ModifiedLength;
          result[i] = chunk;
        }
        return result;
      }

      class TokenComparer : PriveLix.Utils.DiffEngine.IDiffTokenComparer<object> {
        readonly IDiffTokenComparer comparer;

        public TokenComparer(IDiffTokenComparer comparer) {
          this.comparer = comparer;
        }

        bool System.Collections.Generic.IEqualityComparer<object>.Equals(object a, object b) {
          return comparer.Equals(a, b);
        }

        int System.Collections.Generic.IEqualityComparer<object>.GetHashCode(object obj) {
          return comparer.GetHashCode(obj);
        }
      }
    }
}
