/*
 * Describes one selectable item as a path plus its kind. Both values are fixed at construction.
 * Title and Icon recompute their result from Type on every read.
 */
using System;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class SelectSolutionItem : ISelectSolutionItem
    {
            public string Path { get; }
            public SelectSolutionItemType Type { get; }
            public string Title
        {
            get
            {
                switch (Type)
                {
                    case SelectSolutionItemType.File:
                        // For a file, the name comes first and the full path follows. For example,
                        // "C:\src\App\Program.cs" gives "Program.cs (C:\src\App\Program.cs)".
                        var fileName = System.IO.Path.GetFileName(Path);
                        return string.Format("{0} ({1})", fileName, Path);
                    case SelectSolutionItemType.WorkingCopyRootFolder:
                        return string.Format("Working Copy Folder ({0})", Path);
                    // Any other kind shows the bare path.
                    default:
                        return Path;
                }
            }
        }
            public VsIcon Icon
        {
            get
            {
                VsIcon result;
                switch (Type)
                {
                    case SelectSolutionItemType.File:
                        result = VsIcon.File;
                        break;
                    case SelectSolutionItemType.WorkingCopyRootFolder:
                        result = VsIcon.Folder;
                        break;
                    default:
                        // Only File and WorkingCopyRootFolder have an icon. For any other Type,
                        // reading Icon throws, even though Title still works.
                        throw new InvalidOperationException();
                }

                return result;
            }
        }

            public SelectSolutionItem(string path, SelectSolutionItemType type)
        {
            Path = path;
            Type = type;
        }
    }
}
