/*
 * Adds files to the ignore lists of the folders that contain them. All work goes through one
 * client. Paths are first grouped by parent folder, and parents that are not versioned are
 * dropped. Then, for each folder, the current ignores are read, merged with the new file names and
 * written back, so each folder is written once.
 */
using System.Collections.Generic;
using ManagedSVN;
using PriveLix.Utils;

namespace PriveLix.Core {
    public static class AddToIgnoreListExecutor {
        public static void AddToIgnoreList(IList<string> paths) {
            using (var client = new Client()) {
                // Each key is a versioned parent folder and each value holds the file names to add
                // to that folder's ignores.
                var ignoresMap = GetIgnoresMap(paths, client);
                foreach (var ignoresInfo in ignoresMap) {
                    var obj = ignoresInfo.Key;
                    var ignores = IgnoreManager.GetIgnores(client, obj);
                    var mergedIgnores = IgnoreManager.MergeIgnores(
                        ignores,
                        ignoresInfo.Value.ToArray());
                    IgnoreManager.SetIgnores(client, obj, mergedIgnores);
                }
            }
        }

        private static Dictionary<string, List<string>> GetIgnoresMap(IEnumerable<string> paths, Client client)
        {
            // Keys compare without case, so the paths C:\Src\a.txt and c:\src\b.txt fall into one
            // folder entry.
            var ignoresMap = new Dictionary<string, List<string>>(System.StringComparer.InvariantCultureIgnoreCase);
            foreach (string path in paths)
            {
                string correctPath = FileNameCaseResolver.CorrectPath(path);
                // When the case-corrected path differs from the input, the parent comes from the
                // corrected path, so folder keys use the on-disk casing.
                string parentPath = path == correctPath
                                        ? FileUtils.GetParentName(path)
                                        : FileUtils.GetParentName(correctPath);
                string fileName = FileUtils.GetFileName(correctPath);
                if (ignoresMap.ContainsKey(parentPath)) {
                    ignoresMap[parentPath].Add(fileName);
                } else {
                    // A parent is only checked the first time it is seen. A rejected parent never
                    // enters the map, so each later file under it repeats the check and is then
                    // dropped.
                    if (client.IsVersionedPath(parentPath)) {
                        ignoresMap.Add(parentPath, new List<string> { fileName });
                    }
                }
            }
            return ignoresMap;
        }
    }
}
