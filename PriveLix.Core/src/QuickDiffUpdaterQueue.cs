/*
 * Holds the set of controllers waiting for a quick-diff update, guarded by one lock. Enqueuing a
 * controller already in the set has no effect, and DequeueAll copies and empties the set in one
 * locked step, so each queued controller is handed out once per enqueue.
 */
using System.Collections.Generic;

namespace PriveLix.Core;

class QuickDiffUpdaterQueue {
    readonly HashSet<QuickDiffTextBufferController> queue;
    readonly object locker;

    public QuickDiffUpdaterQueue() {
        queue = new HashSet<QuickDiffTextBufferController>();
        locker = new object();
    }

    public void Enqueue(QuickDiffTextBufferController controller) {
        lock (locker) {
            queue.Add(controller);
        }
    }

    public void Remove(QuickDiffTextBufferController controller) {
        lock (locker) {
            queue.Remove(controller);
        }
    }

    /// <summary>
    /// Copies in the set's enumeration order, so callers get no defined ordering.
    /// </summary>
    private static QuickDiffTextBufferController[] CopyQueue(IReadOnlyCollection<QuickDiffTextBufferController> queue) {
        var buffer = new QuickDiffTextBufferController[queue.Count];

        var index = 0;
        foreach (var controller in queue) {
            buffer[index] = controller;
            index++;
        }

        return buffer;
    }

    public IReadOnlyList<QuickDiffTextBufferController> DequeueAll() {
        IReadOnlyList<QuickDiffTextBufferController> result;

        lock (locker) {
            result = CopyQueue(queue);
            queue.Clear();
        }

        return result;
    }
}
