/*
 * Tracks conflicted paths in three separate sorted sets for text, property and tree conflicts. All
 * three share PathComparer.OrdinalIgnoreCase, which decides both their order and what counts as a
 * duplicate. ResolveTree clears a path from the tree set only, while ResolveAll clears it from all
 * three. Every getter returns a new list copy, so callers cannot alter the collector and later
 * changes do not show in earlier results. GetConflictedPaths merges the three sets through the
 * same comparer, so a path that has both a text and a tree conflict appears once. Reset empties
 * everything.
 */
using System.Collections.Generic;
using PriveLix.Utils;

namespace PriveLix.Core;

public class ConflictCollector
{
    private readonly IComparer<string> comparer;
    private readonly SortedSet<string> textConflicts;
    private readonly SortedSet<string> propertyConflicts;
    private readonly SortedSet<string> treeConflicts;

    public ConflictCollector()
    {
        comparer = PathComparer.OrdinalIgnoreCase;
        textConflicts = new SortedSet<string>(comparer);
        propertyConflicts = new SortedSet<string>(comparer);
        treeConflicts = new SortedSet<string>(comparer);
    }

    public void AddText(string path)
    {
        textConflicts.Add(path);
    }

    public void AddProperty(string path)
    {
        propertyConflicts.Add(path);
    }

    public void AddTree(string path)
    {
        treeConflicts.Add(path);
    }

    public void ResolveTree(string path)
    {
        treeConflicts.Remove(path);
    }

    public void ResolveAll(string path)
    {
        textConflicts.Remove(path);
        propertyConflicts.Remove(path);
        treeConflicts.Remove(path);
    }

    public IReadOnlyCollection<string> GetTextConflicts()
    {
        return new List<string>(textConflicts);
    }

    public IReadOnlyCollection<string> GetPropertyConflicts()
    {
        return new List<string>(propertyConflicts);
    }

    public IReadOnlyCollection<string> GetTreeConflicts()
    {
        return new List<string>(treeConflicts);
    }

    public IReadOnlyCollection<string> GetConflictedPaths()
    {
        var res = new SortedSet<string>(comparer);
        foreach (var str in textConflicts)
        {
            res.Add(str);
        }
        foreach (var str in propertyConflicts)
        {
            res.Add(str);
        }
        foreach (var str in treeConflicts)
        {
            res.Add(str);
        }

        return new List<string>(res);
    }

    public void Reset()
    {
        textConflicts.Clear();
        propertyConflicts.Clear();
        treeConflicts.Clear();
    }
}
