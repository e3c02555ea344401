/*
 * Pairs a full path with its RawStatus. Only the constructor, shown here, sets either value.
 */
namespace PriveLix.Core
{
    public class PathRawStatus
    {
        public PathRawStatus(string fullPath, RawStatus status)
        {
            FullPath = fullPath;
            Status = status;
        }

        public string FullPath { get; private set; }
        public RawStatus Status { get; private set; }
    }
}
