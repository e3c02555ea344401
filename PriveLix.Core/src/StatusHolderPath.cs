/*
 * Identifies an item by the root object it belongs to and its path relative to that root, keeping
 * the full path only for retrieval.
 */
using System;

namespace PriveLix.Core {
    public sealed record StatusHolderPath {
        private readonly string fullPath;

        public IStatusHolderRoot Root { get; }
        public string RelativePath { get; }

        public StatusHolderPath(string fullPath, IStatusHolderRoot root, string relativePath) {
            this.fullPath = fullPath;
            Root = root;
            RelativePath = relativePath;
        }

        public string GetFullPath() {
            return fullPath;
        }

        /// <summary>
        /// Equality ignores the stored full path: instances match when they share the very same
        /// root object and their relative paths are equal by case-sensitive ordinal comparison, so
        /// paths differing only in letter case are distinct.
        /// </summary>
        public bool Equals(StatusHolderPath other) {
            if (ReferenceEquals(this, other)) {
                return true;
            }

            return other is not null && ReferenceEquals(Root, other.Root) && RelativePath == other.RelativePath;
        }

        /// <summary>
        /// Hashes exactly the two members Equals compares, so equal instances get equal hash codes.
        /// </summary>
        public override int GetHashCode() {
            return HashCode.Combine(Root, RelativePath);
        }
    }
}
