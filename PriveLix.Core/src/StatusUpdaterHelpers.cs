/*
 * Defines event arguments that report which paths had their status loaded and whether the load was
 * a full refresh. Also adds Target[] helpers that extract paths and find root targets.
 */
using System.Collections.Generic;
using System.Linq;
using PriveLix.TSVN;
using PriveLix.Utils;

namespace PriveLix.Core
{
    public sealed class PathStatusLoadedEventArgs : System.EventArgs
    {
        public string[] Paths { get; }
        public bool FullRefresh { get; }

        public PathStatusLoadedEventArgs(string[] paths, bool fullRefresh)
        {
            Paths = paths;
            FullRefresh = fullRefresh;
        }
    }

    public static class TargetExtensions
    {
        public static string[] ToPathArray(this Target[] targets)
        {
            // The list is sized to the input, and paths are added in the same order as the
            // targets.
            var pathList = new List<string>(targets.Length);
            foreach (var target in targets)
            {
                pathList.Add(target.Path);
            }

            return pathList.ToArray();
        }

        public static Target[] GetRoots(this Target[] targets)
        {
            // Root selection is done by PathWoodT, which gets each target's Path through
            // GetTargetPath.
            return new PathWoodT<Target>(targets, GetTargetPath).GetWoodRoots();
        }

        private static string GetTargetPath(Target target)
        {
            return target.Path;
        }
    }
}
