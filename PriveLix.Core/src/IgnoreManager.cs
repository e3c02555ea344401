/*
 * Reads and writes the svn:ignore list of a folder, one pattern per line. A path is ignored when
 * its name matches a pattern of its parent folder's list (the worker matches the patterns the way
 * Subversion does), and ignored explicitly when its name itself stands in that list.
 */
using System;
using System.Collections.Generic;
using ManagedSVN;
using PriveLix.Utils;

namespace PriveLix.Core
{
    public static class IgnoreManager
    {
        public const string IgnoreProperty = "svn:ignore";

        public static string[] GetIgnores(Client client, string folder)
        {
            string value = client.GetProperty(folder, IgnoreProperty);
            List<string> ignores = new List<string>();
            if (value != null)
            {
                foreach (string line in value.Split('\n'))
                {
                    string pattern = line.Trim();
                    if (pattern.Length > 0)
                    {
                        ignores.Add(pattern);
                    }
                }
            }
            return ignores.ToArray();
        }

        /// <summary>
        /// An empty list removes the property.
        /// </summary>
        public static void SetIgnores(Client client, string folder, string[] ignores)
        {
            string value = ignores.Length > 0 ? string.Join("\n", ignores) + "\n" : null;
            client.SetProperty(folder, IgnoreProperty, value);
        }

        /// <summary>
        /// Keeps the existing patterns in their order and appends the new ones that are not there
        /// yet (compared exactly, since patterns are case sensitive).
        /// </summary>
        public static string[] MergeIgnores(string[] existing, string[] added)
        {
            List<string> result = new List<string>(existing);
            foreach (string pattern in added)
            {
                if (!result.Contains(pattern))
                {
                    result.Add(pattern);
                }
            }
            return result.ToArray();
        }

        public static bool IsIgnored(Client client, string path)
        {
            string[] ignores = GetIgnores(client, FileUtils.GetParentName(path));
            return ignores.Length > 0 && client.IsIgnoredPath(path, ignores);
        }

        public static bool IsIgnoredExplicitly(Client client, string path)
        {
            string[] ignores = GetIgnores(client, FileUtils.GetParentName(path));
            return Array.IndexOf(ignores, FileUtils.GetFileName(path)) >= 0;
        }

        public static void Add(Client client, string path)
        {
            string folder = FileUtils.GetParentName(path);
            string[] ignores = GetIgnores(client, folder);
            string[] merged = MergeIgnores(ignores, new string[] { FileUtils.GetFileName(path) });
            if (merged.Length != ignores.Length)
            {
                SetIgnores(client, folder, merged);
            }
        }

        /// <summary>
        /// Removes the path's own name from its parent's list; patterns that only match it stay.
        /// </summary>
        public static void Remove(Client client, string path)
        {
            string folder = FileUtils.GetParentName(path);
            List<string> ignores = new List<string>(GetIgnores(client, folder));
            if (ignores.RemoveAll(delegate(string pattern) { return pattern == FileUtils.GetFileName(path); }) > 0)
            {
                SetIgnores(client, folder, ignores.ToArray());
            }
        }
    }
}
