/*
 * The view model of the licence information view (009 LicenseInformationView): the purchase page, the licence key
 * entry, and the two links the WinForms LicenseInformationDialog shows only when they apply — the community licence
 * warning (no valid key and the computer is, or may be, joined to a domain) and Vote for us (Academic, one-seat
 * Evaluation, Community, and CommunityTrial from 30 days after its start). A link that does not apply is null.
 */
using System;
using System.Diagnostics;
using PriveLix.Core.Licensing;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public sealed class LicenseInformationViewModel : ObservableObject, ILicenseInformationViewModel, IDisposable
    {
        private const string PurchaseUrl = "http://www.vendor.example/product/purchase/";

        private readonly IProtector protector;
        private readonly IUIFactory uiFactory;
        private readonly TimeProvider timeProvider;

        public LicenseInformationViewModel(IProtector protector, IUIFactory uiFactory, TimeProvider timeProvider)
        {
            this.protector = protector;
            this.uiFactory = uiFactory;
            this.timeProvider = timeProvider;
            this.protector.RegistrationChanged += OnRegistrationChanged;
        }

        public string VoteForUsLink
        {
            get { return ShowVoteForUsLink() ? SiteLinks.VoteForUsUrl : null; }
        }

        public string CommunityLicenseWarningLink
        {
            get { return ShowCommunityLicenseWarning() ? SiteLinks.CommunityLicenseLearnMoreUrl : null; }
        }

        public void GetLicense()
        {
            Process.Start(PurchaseUrl);
        }

        public IEnterLicenseViewModel CreateEnterLicenseViewModel()
        {
            return new EnterLicenseViewModel(this.protector, this.uiFactory);
        }

        private bool ShowCommunityLicenseWarning()
        {
            bool fakeLicenseInstalled = !this.protector.IsRegistered() || LicenseVerificator.IsPregenerated(this.protector.GetCurrentLicense());
            DomainJoinStatus domainJoinStatus = this.protector.GetDomainJoinStatus();
            return fakeLicenseInstalled && (domainJoinStatus == DomainJoinStatus.Joined || domainJoinStatus == DomainJoinStatus.Unknown);
        }

        private bool ShowVoteForUsLink()
        {
            if (!this.protector.IsRegistered())
                return false;

            License license = this.protector.GetCurrentLicense();
            if (license.Type == LicenseType.Academic || license.Type == LicenseType.Community)
                return true;
            if (license.Type == LicenseType.Evaluation && license.Capacity == 1)
                return true;
            if (license.Type == LicenseType.CommunityTrial && license.StartTime != DateTime.MinValue)
                return this.timeProvider.GetDateTimeUtcNow() > license.StartTime.AddDays(30);
            return false;
        }

        private void OnRegistrationChanged(IProtector sender)
        {
            NotifyPropertyChanged(nameof(VoteForUsLink));
            NotifyPropertyChanged(nameof(CommunityLicenseWarningLink));
        }

        public void Dispose()
        {
            this.protector.RegistrationChanged -= OnRegistrationChanged;
        }
    }
}
