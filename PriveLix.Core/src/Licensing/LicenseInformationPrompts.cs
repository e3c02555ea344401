/*
 * Fixed user-facing licensing texts: two explain why the Community License is refused, depending
 * on whether the domain check found the computer joined or could not tell, and one is a prompt to
 * vote.
 */
namespace PriveLix.Core.Licensing
{
    public static class LicenseInformationPrompts
    {
        public static string CommunityLicenseWarningIfDomainStatusJoined()
        {
            return "Community License is not available for computers joined to an Active Directory domain.";
        }

        public static string CommunityLicenseWarningIfDomainStatusUnknown()
        {
            return "Community License is not avaliable: failed to check Active Directory domain membership.";
        }

        public static string VoteForUs()
        {
            return "Vote for PriveLix on Visual Studio Gallery";
        }
    }
}
