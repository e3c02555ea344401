/*
 * Describes a license in lines of text for the About and license information dialogs: Format puts
 * "Label: value" on each line, FormatTabbed separates label and value with a tab. With statusAfterType
 * the Status or Expires line follows the License type line, for the boxes that show three lines.
 */
using System;
using System.Text;

namespace PriveLix.Core.Licensing
{
    public static class LicenseInformationFormatter
    {
        public static string Format(License license, DateTime timeUtcNow, bool statusAfterType = false)
        {
            return FormatLines(license, timeUtcNow, ": ", statusAfterType);
        }

        public static string FormatTabbed(License license, DateTime timeUtcNow, bool statusAfterType = false)
        {
            return FormatLines(license, timeUtcNow, ":\t", statusAfterType);
        }

        /// <summary>
        /// A license that fails IsCorrect, null included, gives one fallback sentence instead of
        /// the lines. Otherwise the order is type, user, organization, number of users, status, and
        /// then "Valid for" last.
        /// </summary>
        private static string FormatLines(License license, DateTime timeUtcNow, string separator, bool statusAfterType)
        {
            if (!LicenseVerificator.IsCorrect(license))
                return "No valid license found.";

            StringBuilder text = new StringBuilder();
            AppendLine(text, "License type", separator, license.Type.ToString());
            // Exactly one of the two AppendStatus calls runs: here after the type line, or below
            // after the user count.
            if (statusAfterType)
                AppendStatus(text, license, timeUtcNow, separator);
            if (!String.IsNullOrEmpty(license.User))
                AppendLine(text, "Licensed to", separator, license.User);
            if (!String.IsNullOrEmpty(license.Organization))
                AppendLine(text, "Organization", separator, license.Organization);
            AppendLine(text, "Number of users", separator, license.Capacity.ToString());
            if (!statusAfterType)
                AppendStatus(text, license, timeUtcNow, separator);

            // Added only when the license's major version is below the assembly's, e.g. license 3
            // with product 4 gives "Valid for: PriveLix 3.x".
            if (LicenseVerificator.IsOutdatedForCurrentVersion(license))
                AppendLine(text, "Valid for", separator, String.Format("PriveLix {0}.x", license.MajorVersion));

            // Each line ends in CRLF; TrimEnd removes the last one so that no blank line trails.
            return text.ToString().TrimEnd();
        }

        private static void AppendStatus(StringBuilder text, License license, DateTime timeUtcNow, string separator)
        {
            // There are three cases: not started, expired, or running with a finite end. An
            // EndTime of DateTime.MaxValue adds no line at all. Remaining days are floored, so
            // 10.5 days left shows 10.
            if (!LicenseVerificator.IsStarted(license, timeUtcNow))
                AppendLine(text, "Status", separator, "Starts on " + license.StartTime.ToShortDateString());
            else if (LicenseVerificator.IsExpired(license, timeUtcNow))
                AppendLine(text, "Status", separator, "Expired on " + license.EndTime.ToShortDateString());
            else if (license.EndTime != DateTime.MaxValue)
                AppendLine(text, "Expires", separator, String.Format("{0} ({1} days remaining)",
                    license.EndTime.ToShortDateString(), LicenseVerificator.DaysToExpire(license, timeUtcNow)));
        }

        private static void AppendLine(StringBuilder text, string label, string separator, string value)
        {
            text.Append(label).Append(separator).Append(value).Append("\r\n");
        }
    }
}
