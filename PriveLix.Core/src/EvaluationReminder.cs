/*
 * Checks the current license once, inside the constructor, and shows at most one tray notification
 * about it. After that the only behaviour is hiding the icon when registration becomes registered.
 * Upgrade evaluations and other licenses follow parallel chains. An expired license gives an error
 * notice every time. A license that is expiring soon gives a warning only when more than a day has
 * passed since the stored reminder date. The remaining case gives an info notice only while no
 * reminder date has been stored. A missing or incorrect license gives the no-license error, and
 * Dispose does nothing.
 */
using System;
using System.Windows.Forms;
using PriveLix.Core.Licensing;
using PriveLix.Utils;

namespace PriveLix.Core
{
    public class EvaluationReminder : IDisposable
    {
        private readonly IProtector protector;
        private readonly ITrayIconManager trayIconManager;
        private readonly IOptionsAccessor optionsAccessor;

        public EvaluationReminder(IProtector protector, ITrayIconManager trayIconManager, IOptionsAccessor optionsAccessor)
        {
            this.protector = protector;
            this.trayIconManager = trayIconManager;
            this.optionsAccessor = optionsAccessor;

            // One UTC timestamp serves every check and is also the value that gets stored, so the
            // comparisons and the saved date agree.
            DateTime now = DateTime.UtcNow;

            // GetSafeLicense turns any exception into null, which falls into the no-license branch
            // at the end.
            License license = GetSafeLicense(protector);
            if ((license != null) && LicenseVerificator.IsCorrect(license))
            {
                // Upgrade evaluation licenses are handled wholly inside this block. If none of its
                // cases match, nothing is shown, and the plain-license branches below never run
                // for such a license.
                if (license.UpgradeEvaluation)
                {
                    if (LicenseVerificator.IsExpired(license, now))
                    {
                        trayIconManager.ShowTrayIcon(
                            EvaluationReminderMessages.UpgradeEvaluationExpiredTitle,
                            EvaluationReminderMessages.UpgradeEvaluationExpiredMessage,
                            EvaluationReminderMessages.UpgradeEvaluationExpiredHint,
                            SiteLinks.UpgradeOutdatedLicenseUrl,
                            ToolTipIcon.Error, 
                            true);
                    }
                    else if (LicenseVerificator.IsExpiringSoon(license, now))
                    {
                        DateTime lastEvaluationDate = optionsAccessor.GetLastEvaluationReminderDate();

                        // MinValue means no reminder was ever stored. For example, a date stored
                        // at 09:00 yesterday with now at 10:00 today gives about 1.04 days, so the
                        // warning shows again; stored at 10:30 yesterday, it gives about 0.98
                        // days, so nothing is shown.
                        if ((lastEvaluationDate == DateTime.MinValue) || (now - lastEvaluationDate).TotalDays > 1)
                        {
                            trayIconManager.ShowTrayIcon(
                                EvaluationReminderMessages.UpgradeEvaluationTitle,
                                EvaluationReminderMessages.UpgradeEvaluationMessage(LicenseVerificator.DaysToExpire(license, now)),
                                EvaluationReminderMessages.UpgradeEvaluationHint,
                                SiteLinks.UpgradeOutdatedLicenseUrl, 
                                ToolTipIcon.Warning, 
                                true);

                            // Storing the date is what throttles the warning. The expired branches
                            // store nothing, so their notices appear on every construction.
                            optionsAccessor.SetLastEvaluationReminderDate(now);
                        }
                    }
                    else if (optionsAccessor.GetLastEvaluationReminderDate() == DateTime.MinValue)
                    {
                        // This is a one-time notice: once the options hold any reminder date,
                        // whichever branch stored it, this branch stays silent.
                        trayIconManager.ShowTrayIcon(
                            EvaluationReminderMessages.UpgradeEvaluationTitle,
                            EvaluationReminderMessages.UpgradeEvaluationMessage(LicenseVerificator.DaysToExpire(license, now)),
                            EvaluationReminderMessages.UpgradeEvaluationHint,
                            SiteLinks.UpgradeOutdatedLicenseUrl,
                            ToolTipIcon.Info, 
                            false);

                        optionsAccessor.SetLastEvaluationReminderDate(now);
                    }
                }
                else if (LicenseVerificator.IsExpired(license, now))
                {
                    trayIconManager.ShowTrayIcon(
                        EvaluationReminderMessages.LicenseExpiredTitle,
                        EvaluationReminderMessages.LicenseExpiredMessage,
                        EvaluationReminderMessages.LicenseExpiredHintText,
                        SiteLinks.ExpiredLicenseUrl,
                        ToolTipIcon.Error, 
                        true);
                }
                else if (LicenseVerificator.IsExpiringSoon(license, now))
                {
                    DateTime lastEvaluationDate = optionsAccessor.GetLastEvaluationReminderDate();

                    // This uses the same more-than-a-day rule as the upgrade branch and reads the
                    // same stored date that every branch writes.
                    if ((lastEvaluationDate == DateTime.MinValue) || ((now - lastEvaluationDate).TotalDays) > 1)
                    {
                        trayIconManager.ShowTrayIcon(
                            EvaluationReminderMessages.LicenseExpiringSoonTitle,
                            EvaluationReminderMessages.LicenseExpiringSoonMessage(LicenseVerificator.DaysToExpire(license, now)),
                            EvaluationReminderMessages.LicenseExpiringSoonHintText,
                            SiteLinks.EvaluationExpiringSoonUrl,
                            ToolTipIcon.Warning, 
                            true);

                        optionsAccessor.SetLastEvaluationReminderDate(now);
                    }
                }
                else if (license.Type == LicenseType.Evaluation && optionsAccessor.GetLastEvaluationReminderDate() == DateTime.MinValue)
                {
                    // Only evaluation licenses get this first-run notice. A correct license of
                    // another type that is neither expired nor expiring soon shows nothing.
                    trayIconManager.ShowTrayIcon(
                        EvaluationReminderMessages.EvaluationLicenseTitle,
                        EvaluationReminderMessages.EvaluationLicenseMessage(LicenseVerificator.DaysToExpire(license, now)),
                        EvaluationReminderMessages.EvaluationLicenseHint,
                        null,
                        ToolTipIcon.Info, 
                        false);

                    optionsAccessor.SetLastEvaluationReminderDate(now);
                }
            }
            else
            {
                // Reached both when no license could be read and when LicenseVerificator rejects
                // the license.
                trayIconManager.ShowTrayIcon(
                    EvaluationReminderMessages.NoLicenseTitle,
                    EvaluationReminderMessages.NoLicenseMessage,
                    EvaluationReminderMessages.NoLicenseHintText,
                    SiteLinks.InvalidLicenseUrl,
                    ToolTipIcon.Error,
                    true);
            }

        }

        /// <summary>
        /// This only hides the icon. Losing registration does not bring a notice back, because the
        /// checks run only in the constructor.
        /// </summary>
        public void OnRegistrationChanged(IProtector sender)
        {
            if (protector.IsRegistered())
                trayIconManager.HideTrayIcon();
        }

        /// <summary>
        /// The exception is logged and swallowed, so a failing protector cannot stop construction.
        /// </summary>
        private static License GetSafeLicense(IProtector protector)
        {
            try
            {
                return protector.GetCurrentLicense();
            }
            catch (Exception ex)
            {
                Log.ReportException(ex);
                return null;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Nothing is held that needs releasing.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
