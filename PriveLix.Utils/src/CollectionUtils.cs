/*
 * Copies a read-only collection into a new array of the same size, keeping enumeration order.
 */
using System.Collections.Generic;

namespace PriveLix.Utils
{
    public static class CollectionUtils
    {
        public static T[] ToArray<T>(IReadOnlyCollection<T> items)
        {
            // Assumes that enumeration yields exactly Count items.
            var result = new T[items.Count];
            var index = 0;
            foreach (var item in items)
            {
                result[index] = item;
                ++index;
            }
            return result;
        }
    }
}
