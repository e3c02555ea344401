namespace PriveLix.Utils
{
    // The FileUtils path helpers in the extension form the newer classes call them in.
    public static class PathExtensions
    {
        public static string GetParentName(this string path)
        {
            return FileUtils.GetParentName(path);
        }

        public static string GetRelativePath(this string basePath, string path)
        {
            return FileUtils.GetRelativePath(basePath, path);
        }

        public static string GetNumberedPathName(this string basePath, string format, int maxNumber)
        {
            return FileUtils.GetNumberedPathName(basePath, format, maxNumber);
        }
    }
}
