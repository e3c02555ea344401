/*
 * Pairs source paths with target paths whose file names share the text after the first dot. Match
 * builds a tail-to-target table from the targets, then looks up each source's tail; sources with
 * no match are left out of the result.
 */
using System.Collections;
using PriveLix.Utils;

namespace PriveLix.Core
{    
    public sealed class PathsPatternMatcher
	{
        public static Hashtable Match(string[] sources, string[] targets) {
            Hashtable targetTails = GetTailsMap(targets);
            Hashtable map = new Hashtable();
            foreach (string source in sources) {
                string tail = GetTail(source);
                if (targetTails.ContainsKey(tail)) map[source] = targetTails[tail];
            }
            return map;
        }

        private static Hashtable GetTailsMap(string[] targets) {
            Hashtable map = new Hashtable();
            foreach (string path in targets) {
                string tail = GetTail(path);
                // When two targets share a tail, the later one overwrites the earlier.
                map[tail] = path;
            }
            return map;
        }

        /// <summary>
        /// "Form1.Designer.cs" gives "Designer.cs"; a name without a dot gives an empty tail.
        /// </summary>
        private static string GetTail(string source) {
            string name = FileUtils.GetFileName(source);
            int index = name.IndexOf('.');
            if (index == -1) 
                return string.Empty;
            string tail = name.Substring(index + 1);
            return tail;
        }
	}
}
