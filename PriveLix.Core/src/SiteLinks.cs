/*
 * Exposes read-only link strings. Each one is built once, when the type loads, by appending an
 * identifier to one shared base through GoLink.
 */
namespace PriveLix.Core
{
    public sealed class SiteLinks
    {
        public static readonly string EvaluationExpiringSoonUrl = GoLink("1002");
        public static readonly string ExpiredLicenseUrl = GoLink("1003");
        public static readonly string InvalidLicenseUrl = GoLink("1004");
        public static readonly string UpgradeOutdatedLicenseUrl = GoLink("1005");
        public static readonly string CommunityLicenseLearnMoreUrl = GoLink("1009");
        public static readonly string VoteForUsUrl = GoLink("2049");

        /// <summary>
        /// Every link uses this one base, so changing it moves all of them.
        /// </summary>
        static string GoLink(string id)
        {
            return "http://www.vendor.example/go/" + id;
        }
    }
}
