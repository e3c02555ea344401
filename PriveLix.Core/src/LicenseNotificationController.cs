/*
 * Shows, replaces or removes a license notification bar in the main window. UpdateState reads the
 * current license and the time from the injected TimeProvider, then picks one notification kind,
 * icon and text from LicenseNotificationMessages. UpdateInfoBar disposes any previous bar adapter
 * and adds a new bar when one should be shown. UpdateState runs once on construction and again
 * whenever the registration or the main window's bar host changes. Dispose removes these
 * subscriptions and the current bar, and at most one adapter is held at a time.
 */
using System;
using PriveLix.Core.Licensing;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public sealed class LicenseNotificationController : IDisposable
    {
        private readonly IProtector protector;
        private readonly IUIFactory uiFactory;
        private readonly IVisualStudio visualStudio;
        private readonly IOptionsAccessor optionsAccessor;
        /// <summary>
        /// Adapter of the bar currently shown, or null when none is shown; every UpdateInfoBar call
        /// disposes it before deciding on a new one.
        /// </summary>
        private LicenseNotificationInfoBarAdapter infoBarAdapter;
        private readonly System.TimeProvider timeProvider;


        public LicenseNotificationController(IProtector protector, IUIFactory uiFactory, IVisualStudio visualStudio, IOptionsAccessor optionsAccessor, System.TimeProvider timeProvider)
        {
            this.protector = protector;
            this.protector.RegistrationChanged += OnRegistrationChanged;

            this.uiFactory = uiFactory;

            this.visualStudio = visualStudio;
            this.visualStudio.MainWindowInfoBarHostChanged += OnMainWindowInfoBarHostChangedChanged;

            this.optionsAccessor = optionsAccessor;

            this.timeProvider = timeProvider;

            // Runs outside any try block, so an exception from UpdateState, other than one from
            // GetCurrentLicense, reaches the constructor's caller, unlike in the event handlers.
            UpdateState();
        }


        /// <summary>
        /// Both event handlers log exceptions instead of letting them escape into the code raising
        /// the event.
        /// </summary>
        private void OnRegistrationChanged(IProtector sender)
        {
            try
            {
                UpdateState();
            }
            catch (Exception exception)
            {
                Log.ReportException(exception);
            }
        }

        private void OnMainWindowInfoBarHostChangedChanged(object sender, EventArgs e)
        {
            try
            {
                UpdateState();
            }
            catch (Exception exception)
            {
                Log.ReportException(exception);
            }
        }


        /// <summary>
        /// The checks are ordered. A missing or incorrect license comes first, then expiry, then
        /// being outdated for this version unless it is an upgrade evaluation, then a start date
        /// not yet reached. Only a license that passes all four reaches the days-remaining branch.
        /// </summary>
        private void UpdateState()
        {
            DateTime timeUtcNow = this.timeProvider.GetDateTimeUtcNow();

            License? license;
            // A failure while reading the license is logged and treated like having no license, so
            // the invalid-license bar is shown.
            try
            {
                license = this.protector.GetCurrentLicense();
            }
            catch (Exception e)
            {
                Log.ReportException(e);
                license = null;
            }
            
            if (license == null || !LicenseVerificator.IsCorrect(license))
            {
                UpdateInfoBar(LicenseNotificationKind.Invalid, license, VsIcon.StatusSuspension,
                    text: LicenseNotificationMessages.NoLicenseText,
                    actionText: LicenseNotificationMessages.NoLicenseAction);
            }
            else
            {
                if (LicenseVerificator.IsExpired(license, timeUtcNow))
                {
                    UpdateInfoBar(LicenseNotificationKind.Expired, license, VsIcon.StatusSuspension,
                        LicenseNotificationMessages.EvaluationExpiredText(license.UpgradeEvaluation),
                        LicenseNotificationMessages.EvaluationExpiredAction);
                }
                else if (LicenseVerificator.IsOutdatedForCurrentVersion(license) && !license.UpgradeEvaluation)
                {
                    UpdateInfoBar(LicenseNotificationKind.Invalid, license, VsIcon.StatusSuspension,
                        text: LicenseNotificationMessages.OutdatedForCurrentVersionText,
                        actionText: LicenseNotificationMessages.OutdatedForCurrentVersionAction);

                }
                else if (!LicenseVerificator.IsStarted(license, timeUtcNow))
                {
                    UpdateInfoBar(LicenseNotificationKind.Invalid, license, VsIcon.StatusSuspension,
                        text: LicenseNotificationMessages.NotStartedText, actionText: LicenseNotificationMessages.NotStartedAction);
                }
                else
                {
                    // Examples: 5 days left gives ExpiringSoon with a warning icon, and 0 or fewer
                    // gives ExpiringToday. With 10 days left, an upgrade evaluation or an
                    // enterprise subscription evaluation gives EvaluationStarted, and any other
                    // license removes the bar.
                    int daysRemaining = LicenseVerificator.DaysToExpire(license, timeUtcNow);
                    if (daysRemaining <= 7)
                    {
                        LicenseNotificationKind kind;
                        if (daysRemaining < 1)
                            kind = LicenseNotificationKind.ExpiringToday;
                        else
                            kind = LicenseNotificationKind.ExpiringSoon;


                        UpdateInfoBar(kind, license, VsIcon.StatusWarning,
                            LicenseNotificationMessages.EvaluationExpiringText(license.UpgradeEvaluation, daysRemaining), LicenseNotificationMessages.EvaluationExpiringAction);
                    }
                    else if (license.UpgradeEvaluation || license.Type == LicenseType.EnterpriseSubscriptionEvaluation)
                    {
                        UpdateInfoBar(LicenseNotificationKind.EvaluationStarted, license, VsIcon.Information,
                            LicenseNotificationMessages.EvaluationStartedText(license.UpgradeEvaluation, daysRemaining), LicenseNotificationMessages.EvaluationStartedAction);
                    }
                    else
                    {
                        // A license that passes every check, has more than seven days left and is
                        // no evaluation needs no bar, so the current one is dropped without
                        // calling UpdateInfoBar.
                        if (infoBarAdapter != null)
                        {
                            infoBarAdapter.Dispose();
                            infoBarAdapter = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The bar is shown only when a bar host exists. EvaluationStarted always shows; every
        /// other kind shows unless CheckLicenseNotificationState returns true for this kind and
        /// license.
        /// </summary>
        private void UpdateInfoBar(LicenseNotificationKind kind, License? license, VsIcon icon, string text, string actionText)
        {
            bool showInfoBar;
            IInfoBarHost? infoBarHost = this.visualStudio.GetMainWindowInfoBarHost();
            if (infoBarHost == null)
            {
                showInfoBar = false;
            }
            else if (kind == LicenseNotificationKind.EvaluationStarted)
            {
                showInfoBar = true;
            }
            else
            {
                showInfoBar = !optionsAccessor.CheckLicenseNotificationState(kind, license);
            }

            
            // The old adapter is disposed even when a bar is to be shown again, so each update
            // replaces the bar instead of adding a second one.
            if (infoBarAdapter != null)
            {
                infoBarAdapter.Dispose();
                infoBarAdapter = null;
            }


            if (showInfoBar)
            {
                // infoBarHost is non-null here, because a null host forces showInfoBar to false.
                IInfoBar infoBar = infoBarHost.AddLicenseNotificationInfoBar(icon, text, actionText);
                // The adapter receives the kind, the license and the shared services along with
                // the new bar.
                infoBarAdapter = new LicenseNotificationInfoBarAdapter(infoBar, kind, license, this.protector, this.uiFactory, optionsAccessor, timeProvider);
            }
        }

        /// <summary>
        /// Unsubscribes both events before disposing the adapter, so later events no longer reach
        /// UpdateState.
        /// </summary>
        public void Dispose()
        {
            this.protector.RegistrationChanged -= OnRegistrationChanged;
            this.visualStudio.MainWindowInfoBarHostChanged -= OnMainWindowInfoBarHostChangedChanged;

            if (infoBarAdapter != null)
            {
                infoBarAdapter.Dispose();
                infoBarAdapter = null;
            }
        }
    }


    /// <summary>
    /// The message texts are public static fields that are not read-only, so other code can replace
    /// them. The text methods pick their wording from the upgrade flag and the days left.
    /// </summary>
    public static class LicenseNotificationMessages
    {
        public static string NoLicenseText = "PriveLix is disabled because no valid license was found.";
        public static string NoLicenseAction = "Details...";

        /// <summary>
        /// Same text as NoLicenseText, so a license whose start date has not come reads to the user
        /// like a missing one.
        /// </summary>
        public static string NotStartedText = "PriveLix is disabled because no valid license was found.";
        public static string NotStartedAction = "Details...";

        public static string OutdatedForCurrentVersionText = "PriveLix is disabled because your license is not valid for version 8.x.";
        public static string OutdatedForCurrentVersionAction = "Details...";

        
        public static string EvaluationExpiredText(bool isUpgradeEvaluation)
        {
            if (isUpgradeEvaluation)
                return "PriveLix is disabled because your license is not valid for version 8.x.";
            else
                return "PriveLix is disabled because your license has expired.";
        }
        public static string EvaluationExpiredAction = "Details...";


        /// <summary>
        /// Days below 1 read as "today", exactly 1 uses the singular, and any other count is
        /// inserted as a number; for example, 3 gives "expires in 3 days".
        /// </summary>
        public static string EvaluationExpiringText(bool isUpgradeEvaluation, int daysRemaining)
        {
            if (isUpgradeEvaluation)
            {
                if (daysRemaining < 1)
                    return "Your license is not valid for PriveLix 8.x. Temporary evaluation license expires today.";
                else if (daysRemaining == 1)
                    return "Your license is not valid for PriveLix 8.x. Temporary evaluation license expires in 1 day.";
                else
                    return $"Your license is not valid for PriveLix 8.x. Temporary evaluation license expires in {daysRemaining} days.";
            }
            else
            {
                if (daysRemaining < 1)
                    return "PriveLix evaluation license expires today.";
                else if (daysRemaining == 1)
                    return "PriveLix evaluation license expires in 1 day.";
                else
                    return $"PriveLix evaluation license expires in {daysRemaining} days.";
            }
        }
        public static string EvaluationExpiringAction = "Details...";

        /// <summary>
        /// The upgrade-evaluation branch returns the same texts as EvaluationExpiringText; only the
        /// other branch adds that the evaluation has started.
        /// </summary>
        public static string EvaluationStartedText(bool isUpgradeEvaluation, int daysRemaining)
        {
            if (isUpgradeEvaluation)
            {
                if (daysRemaining < 1)
                    return "Your license is not valid for PriveLix 8.x. Temporary evaluation license expires today.";
                else if (daysRemaining == 1)
                    return "Your license is not valid for PriveLix 8.x. Temporary evaluation license expires in 1 day.";
                else
                    return $"Your license is not valid for PriveLix 8.x. Temporary evaluation license expires in {daysRemaining} days.";
            }
            else
            {
                if (daysRemaining < 1)
                    return "PriveLix evaluation is started. Evaluation license expires today.";
                else if (daysRemaining == 1)
                    return "PriveLix evaluation is started. Evaluation license expires in 1 day.";
                else
                    return $"PriveLix evaluation is started. Evaluation license expires in {daysRemaining} days.";
            }
        }
        public static string EvaluationStartedAction = "Details...";
    }
}
