/*
 * The checks made on a License: whether its fields hold together, whether the current time lies
 * in its period and whether it covers this major version of the product.
 */
using System;

namespace PriveLix.Core.Licensing {
    public static class LicenseVerificator {
        private const int ExpiringSoonDays = 7;

        public static bool IsCorrect(License license) {
            return license != null
                && Enum.IsDefined(typeof(LicenseType), license.Type)
                && Enum.IsDefined(typeof(LicenseBinding), license.Binding)
                && license.Capacity > 0
                && license.StartTime <= license.EndTime;
        }

        public static bool IsStarted(License license, DateTime timeUtc) {
            return timeUtc >= license.StartTime;
        }

        public static bool IsExpired(License license, DateTime timeUtc) {
            return timeUtc > license.EndTime;
        }

        public static bool IsExpiringSoon(License license, DateTime timeUtc) {
            return !IsExpired(license, timeUtc) && DaysToExpire(license, timeUtc) <= ExpiringSoonDays;
        }

        public static int DaysToExpire(License license, DateTime timeUtc) {
            if (license.EndTime == DateTime.MaxValue)
                return Int32.MaxValue;
            return (int)Math.Floor((license.EndTime - timeUtc).TotalDays);
        }

        public static bool IsOutdatedForCurrentVersion(License license) {
            return license.MajorVersion < License.CurrentMajorVersion;
        }

        /// <summary>
        /// True for the license the product makes itself rather than one read from a key.
        /// </summary>
        public static bool IsPregenerated(License license) {
            return license != null && license.Key == null;
        }

        public static bool IsValid(License license, DateTime timeUtc) {
            return IsCorrect(license)
                && IsStarted(license, timeUtc)
                && !IsExpired(license, timeUtc)
                && (license.UpgradeEvaluation || !IsOutdatedForCurrentVersion(license));
        }
    }
}
