/*
 * Names thirteen license types, whose declaration order gives each its integer value, from
 * Evaluation at zero.
 */
namespace PriveLix.Core.Licensing {
    public enum LicenseType {
        Evaluation,
        Personal,
        Corporate,
        Classroom,
        OpenSource,
        Student,
        Professional,
        Site,
        Community,
        Academic,
        CommunityTrial,
        EnterpriseSubscription,
        /// <summary>
        /// Last member, value twelve.
        /// </summary>
        EnterpriseSubscriptionEvaluation
    }
}
