using System;
using System.Collections.Generic;
using PriveLix.Subversion;
using PriveLix.Utils;

namespace PriveLix.Core
{
    /// <summary>
    /// The working-copy roots of the open solution: the primary root (the one the solution lies in)
    /// and any additional ones.
    /// </summary>
    public class WcRootSet
    {
        public class WcRoot
        {
            private readonly Lazy<WcRootInfo> info;

            public WcRoot(string rootPath, Func<WcRootInfo> getInfo)
            {
                RootPath = rootPath;
                this.info = new Lazy<WcRootInfo>(getInfo);
            }

            public string RootPath { get; }

            /// <summary>What the worker reports about the root (format, upgrade need); null when it cannot tell.</summary>
            public WcRootInfo Info => this.info.Value;
        }

        public static readonly WcRootSet Empty = new WcRootSet(null, Array.Empty<WcRoot>());

        public WcRootSet(WcRoot primaryRoot, IReadOnlyList<WcRoot> additionalRoots)
        {
            PrimaryRoot = primaryRoot;
            AdditionalRoots = additionalRoots;
        }

        public WcRoot PrimaryRoot { get; }

        public IReadOnlyList<WcRoot> AdditionalRoots { get; }

        public string PrimaryRootPath => PrimaryRoot?.RootPath;

        public IEnumerable<WcRoot> AllRoots
        {
            get
            {
                if (PrimaryRoot != null)
                    yield return PrimaryRoot;
                foreach (var root in AdditionalRoots)
                    yield return root;
            }
        }

        public string[] AllRootsPath
        {
            get
            {
                var result = new List<string>();
                foreach (var root in AllRoots)
                    result.Add(root.RootPath);
                return result.ToArray();
            }
        }

        /// <summary>The newest working-copy format among the roots, or null when none is known.</summary>
        public WcFormat? MaxWCFormat
        {
            get
            {
                WcFormat? result = null;
                foreach (var root in AllRoots)
                {
                    var format = root.Info?.WcFormat;
                    if (format != null && (result == null || format.Value > result.Value))
                        result = format;
                }
                return result;
            }
        }

        /// <summary>Whether the path is one of the roots.</summary>
        public bool Contains(string path)
        {
            foreach (var root in AllRoots)
            {
                if (FileUtils.ArePathsEqual(root.RootPath, path))
                    return true;
            }
            return false;
        }

        /// <summary>The deepest root that holds the path, or null.</summary>
        public WcRoot FindRoot(string path)
        {
            WcRoot result = null;
            foreach (var root in AllRoots)
            {
                if (FileUtils.IsPathDescendant(root.RootPath, path))
                {
                    if (result == null || FileUtils.IsPathDescendant(result.RootPath, root.RootPath))
                        result = root;
                }
            }
            return result;
        }

        public string FindRootPath(string path)
        {
            return FindRoot(path)?.RootPath;
        }
    }
}
