/*
 * Pairs a working copy path with the pending change items found under it; both are fixed at
 * construction.
 */
using System;
using System.Collections.Generic;

namespace PriveLix.Core {
    public class PendingChangesRoot {
        public String Path { get; }
        public IReadOnlyList<PendingChangesItem> Changes { get; }

        public PendingChangesRoot(String path, IReadOnlyList<PendingChangesItem> changes) {
            Path = path;
            Changes = changes;
        }
    }
}
