/*
 * Holds raw statuses gathered under one root directory. Each entry stores a path relative to
 * RootPath, not a full path.
 */
namespace PriveLix.Core
{
    public class StatusRoot
    {
        public string RootPath;
        public RecursiveStatus[] Statuses;

        public StatusRoot(string rootPath, RecursiveStatus[] statuses)
        {
            RootPath = rootPath;
            Statuses = statuses;
        }

        public class RecursiveStatus
        {
            public string RelativePath;
            public RawStatus Status;

            public RecursiveStatus(string relativePath, RawStatus status)
            {
                RelativePath = relativePath;
                Status = status;
            }
        }
    }
}
