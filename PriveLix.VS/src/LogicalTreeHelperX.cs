/*
 * Lazily enumerates the logical-tree children of a given type, depth first, yielding each match
 * before its own descendants.
 */
using System.Windows;

namespace PriveLix.VS
{
    using System.Collections.Generic;

    internal static class LogicalTreeHelperX
    {
        public static IEnumerable<T> GetChildrenOfType<T>(DependencyObject element, bool recurse)
            where T : DependencyObject
        {
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                if (child is T)
                {
                    yield return (T)child;
                }
                // Children that are not DependencyObjects, such as plain content, are never
                // descended into. With recurse false, only direct children are checked.
                if (recurse && child is DependencyObject)
                {
                    foreach (T subChild in LogicalTreeHelperX.GetChildrenOfType<T>((DependencyObject)child, true))
                    {
                        yield return subChild;
                    }
                }
            }
        }
    }
}
