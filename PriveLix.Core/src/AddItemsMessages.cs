/*
 * Builds the status-bar text after adding items: the file name for a single path, otherwise a
 * count, so three paths give "Added 3 items to Subversion" and an empty array gives "Added 0
 * items".
 */
using System.IO;

namespace PriveLix.Core
{
    internal class AddItemsMessages
    {
        public static string StatusBarAddedItems(string[] paths)
        {
            return paths.Length == 1 
                ? $"Added '{Path.GetFileName(paths[0])}' to Subversion" 
                : $"Added {paths.Length} items to Subversion";
        }
    }
}
