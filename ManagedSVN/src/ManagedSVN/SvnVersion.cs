/*
 * Records a Subversion version as constants; VersionString repeats Major, Minor and Patch as text,
 * so they must change together.
 */
namespace ManagedSVN
{
    internal static class SvnVersion
    {
        public const int Major = 1;
        public const int Minor = 14;
        public const int Patch = 5;
        public const string Tag = "";
        public const string VersionString = "1.14.5 (r1922182)";
    }
}
