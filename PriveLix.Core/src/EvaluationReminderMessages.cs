/*
 * Holds the user-facing license and evaluation texts: three methods format day counts into
 * reminder messages, and the static fields give fixed titles, hints and messages for each license
 * state. The fields are plain public statics, not readonly, so any code can reassign them.
 */
namespace PriveLix.Core {
    using System;

    public sealed class EvaluationReminderMessages {
        /// <summary>
        /// The count is inserted as given, so 0 gives "ends in 0 days" and a negative count is
        /// printed with its sign.
        /// </summary>
        public static String EvaluationLicenseMessage(Int32 daysRemaining) {
            return String.Format("Your PriveLix evaluation period ends in {0} days.", daysRemaining);
        }

        public static String UpgradeEvaluationMessage(Int32 daysRemaining) {
            // One day or more shows the count, for example 3 gives "expires in 3 day(s)"; zero or
            // a negative count gives the "expires today" text.
            if (daysRemaining >= 1)
            {
                return String.Format("Your license is not valid for PriveLix 5.x. Temporary evaluation license expires in {0} day(s)\r\nClick here to upgrade your license.", daysRemaining);
            }
            else
            {
                return String.Format("Your license is not valid for PriveLix 5.x. Temporary evaluation license expires today.\r\nClick here to upgrade your license.");
            }
        }

        public static String LicenseExpiringSoonMessage(Int32 daysRemaining) {
            // The reverse test of UpgradeEvaluationMessage: below 1 gives the "ends today" text,
            // while 5 gives "ends in 5 days".
            if (daysRemaining < 1)
            {
                return "Your PriveLix evaluation period ends today. Click here to obtain a permanent license.";
            }
            else
            {
                return String.Format("Your PriveLix evaluation period ends in {0} days. Click here to obtain a permanent license.", daysRemaining);
            }
        }

        /// <summary>
        /// Most hints repeat their title with a trailing period; UpgradeEvaluationExpiredHint
        /// instead repeats the start of its message.
        /// </summary>
        public static String LicenseExpiredTitle = "PriveLix license is expired";
        public static String LicenseExpiredHintText = "PriveLix license is expired.";
        /// <summary>
        /// These messages end lines with "\n", while the upgrade messages use "\r\n".
        /// </summary>
        public static String LicenseExpiredMessage =
            "All functions of PriveLix are disabled because your evaluation period is over.\n" +
            "Click here to obtain PriveLix license online.\n";

        public static String EvaluationLicenseTitle = "PriveLix evaluation is started";
        public static String EvaluationLicenseHint = "PriveLix evaluation is started.";

        public static String UpgradeEvaluationTitle = "Upgrade your license to PriveLix 5.x";
        public static String UpgradeEvaluationHint = "Upgrade your license to PriveLix 5.x.";
        
        /// <summary>
        /// Shares its text with UpgradeEvaluationTitle, so both upgrade states show the same title.
        /// </summary>
        public static String UpgradeEvaluationExpiredTitle = "Upgrade your license to PriveLix 5.x";
        public static String UpgradeEvaluationExpiredHint = "Your license is not valid for PriveLix 5.x.";
        public static String UpgradeEvaluationExpiredMessage = "Your license is not valid for PriveLix 5.x. All functions of PriveLix are disabled\r\nClick here to upgrade your license.";

        public static String LicenseExpiringSoonTitle = "PriveLix evaluation period is nearly over";
        public static String LicenseExpiringSoonHintText = "PriveLix evaluation period is nearly over.";

        public static String NoLicenseTitle = "No valid PriveLix license found";
        public static String NoLicenseHintText = "No valid PriveLix license found.";
        public static String NoLicenseMessage =
            "All functions of PriveLix are disabled because there is no valid license found.\n" +
            "Click here to obtain PriveLix license online.";
    }
}
