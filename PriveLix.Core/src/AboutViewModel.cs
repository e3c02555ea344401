using System;
using PriveLix.Core.Licensing;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class AboutViewModel : ObservableObject, IAboutViewModel
    {
        public AboutViewModel(IProtector protector, TimeProvider timeProvider)
        {
            string version = "8.6.0";
            this.Version = version;
            this.Copyright = "Copyright © 2026 Example Vendor Co. All rights reserved.";
            License license = protector.GetCurrentLicense();
            this.LicenseInfo = LicenseInformationFormatter.Format(license, timeProvider.GetDateTimeUtcNow());
            this.SubscribeForUpdatesLink = "https://www.vendor.example/go/1063";
            // Reuses the local version string as a query value, so the feedback link always
            // carries the same version that Version exposes.
            this.ProvideFeedbackLink = "https://www.vendor.example/go/1064?v=" + version;
        }

        public string Version { get; }
        public string Copyright { get; }
        public string LicenseInfo { get; }
        public string SubscribeForUpdatesLink { get; }
        public string ProvideFeedbackLink { get; }
    }
}
