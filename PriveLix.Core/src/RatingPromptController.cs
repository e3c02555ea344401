/*
 * Decides whether to show a rating prompt bar in the main window and records the user's answer.
 * UpdateState runs on construction, on registration changes, on bar host changes and when the
 * stored decline or postpone times change. It passes the result of GetShowInfoBar to the adapter.
 * The adapter reports rate, postpone, decline and close actions back through
 * IRatingPromptInfoBarAdapterEvents, and each one stores a time in the options.
 */
using System;
using PriveLix.Core.Licensing;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class RatingPromptController : IRatingPromptInfoBarAdapterEvents, IDisposable
    {
        public RatingPromptController(IProtector protector, IVisualStudio visualStudio, IWebBrowser webBrowser, System.TimeProvider timeProvider, IInstallDateProvider installDateProvider, 
            IOptionsAccessor optionsAccessor)
        {
            this.protector = protector;
            this.protector.RegistrationChanged += OnRegistrationChanged;

            this.visualStudio = visualStudio;
            this.visualStudio.MainWindowInfoBarHostChanged += OnMainWindowInfoBarHostChangedChanged;

            this.webBrowser = webBrowser;
            this.timeProvider = timeProvider;
            this.installDateProvider = installDateProvider;
            this.optionsAccessor = optionsAccessor;

            this.optionsAccessor.RatingPromptDeclinedAtChanged += OnSettingsChanged;
            this.optionsAccessor.RatingPromptPostponedAtChanged += OnSettingsChanged;

            // The controller passes itself as the adapter's event receiver, so the adapter calls
            // the explicit interface methods below.
            infoBarAdapter = new RatingPromptInfoBarAdapter(this);

            hasError = false;

            try
            {
                UpdateState();
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        private void OnRegistrationChanged(IProtector sender)
        {
            try
            {
                UpdateState();
            }
            catch (Exception e)
            {
                Log.ReportException(e);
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


        private void OnSettingsChanged()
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
        /// With no bar host nothing changes, so the adapter keeps its current visibility until a
        /// later update finds a host.
        /// </summary>
        private void UpdateState()
        {
            IInfoBarHost? infoBarHost = this.visualStudio.GetMainWindowInfoBarHost();
            if (infoBarHost == null)
                return;

            bool isVisible = GetShowInfoBar();
            infoBarAdapter.SetInfoBarVisible(isVisible, infoBarHost);
        }


        /// <summary>
        /// Every condition must hold: no earlier error, at least 14 days since install, a valid
        /// EnterpriseSubscription license, no stored decline, and no postpone within the last 3
        /// days. For example, a postpone on day 20 after install hides the bar until day 23. Any
        /// exception counts as hidden.
        /// </summary>
        private bool GetShowInfoBar()
        {
            try
            {
                // Once a failed click handler sets hasError, it is never cleared, so the prompt
                // stays hidden for this controller's lifetime.
                if (hasError)
                    return false;

                DateTime timeUtcNow = timeProvider.GetDateTimeUtcNow();

                DateTime installDate = installDateProvider.GetInstallDate();
                if (timeUtcNow < installDate.Add(installInterval))
                    return false;

                License? license = protector.GetCurrentLicense();
                if (!LicenseVerificator.IsValid(license, timeUtcNow))
                    return false;

                if (license.Type != LicenseType.EnterpriseSubscription)
                    return false;


                DateTime? declineTime = optionsAccessor.GetRatingPromptDeclinedAt();
                if (declineTime.HasValue)
                    return false;

                DateTime? postponeTime = optionsAccessor.GetRatingPromptPostponedAt();
                if (postponeTime.HasValue)
                {
                    DateTime showTime = postponeTime.Value.Add(postponeInterval);
                    if (timeUtcNow < showTime)
                        return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Log.ReportException(e);
                return false;
            }
        }

        /// <summary>
        /// Rating stores a decline time first, so the prompt never returns once rated, and then
        /// opens the rating page; if storing fails, the browser is not opened.
        /// </summary>
        async void IRatingPromptInfoBarAdapterEvents.OnRateClicked()
        {
            try
            {
                DateTime timeUtcNow = timeProvider.GetDateTimeUtcNow();
                await optionsAccessor.SetRatingPromptDeclinedAtAsync(timeUtcNow);

                webBrowser.OpenURL(RatingUrl);
            }
            catch (Exception e)
            {
                // Nothing awaits these async void handlers, so errors must be caught here; an
                // error hides the prompt through hasError and UpdateState.
                hasError = true;
                Log.ReportException(e);
                UpdateState();
            }
        }

        /// <summary>
        /// Postponing and closing both store a postpone time, which hides the bar for three days;
        /// rating and declining store a decline time, which hides it for good.
        /// </summary>
        async void IRatingPromptInfoBarAdapterEvents.OnPostponeClicked()
        {
            try
            {
                DateTime timeUtcNow = timeProvider.GetDateTimeUtcNow();
                // On success these handlers do not call UpdateState themselves; re-evaluation
                // comes through OnSettingsChanged if the accessor raises the matching Changed
                // event.
                await optionsAccessor.SetRatingPromptPostponedAtAsync(timeUtcNow);
            }
            catch (Exception e)
            {
                hasError = true;
                Log.ReportException(e);
                UpdateState();
            }
        }

        async void IRatingPromptInfoBarAdapterEvents.OnDeclineClicked()
        {
            try
            {
                DateTime timeUtcNow = timeProvider.GetDateTimeUtcNow();
                await optionsAccessor.SetRatingPromptDeclinedAtAsync(timeUtcNow);
            }
            catch (Exception e)
            {
                hasError = true;
                Log.ReportException(e);
                UpdateState();
            }
        }

        async void IRatingPromptInfoBarAdapterEvents.OnClosed()
        {
            try
            {
                DateTime timeUtcNow = timeProvider.GetDateTimeUtcNow();
                await optionsAccessor.SetRatingPromptPostponedAtAsync(timeUtcNow);
            }
            catch (Exception e)
            {
                hasError = true;
                Log.ReportException(e);
                UpdateState();
            }
        }


        /// <summary>
        /// Unsubscribes all four events before disposing the adapter, so later events no longer
        /// reach UpdateState.
        /// </summary>
        public void Dispose()
        {
            this.protector.RegistrationChanged -= OnRegistrationChanged;
            this.visualStudio.MainWindowInfoBarHostChanged -= OnMainWindowInfoBarHostChangedChanged;
            this.optionsAccessor.RatingPromptDeclinedAtChanged -= OnSettingsChanged;
            this.optionsAccessor.RatingPromptPostponedAtChanged -= OnSettingsChanged;
            infoBarAdapter.Dispose();
        }




        private const string RatingUrl = "https://www.product.example/go/1054";
        /// <summary>
        /// Delay after installation before the prompt may first appear.
        /// </summary>
        private static readonly TimeSpan installInterval = TimeSpan.FromDays(14);
        /// <summary>
        /// How long a postpone or a close keeps the prompt hidden.
        /// </summary>
        private static readonly TimeSpan postponeInterval = TimeSpan.FromDays(3);
        private readonly IProtector protector;
        private readonly IVisualStudio visualStudio;
        private readonly IWebBrowser webBrowser;
        private readonly System.TimeProvider timeProvider;
        private readonly IInstallDateProvider installDateProvider;
        private readonly IOptionsAccessor optionsAccessor;
        private readonly RatingPromptInfoBarAdapter infoBarAdapter;
        private bool hasError;
    }
}
