/*
 * Shows the installed license and offers ways to buy one or enter one. The constructor builds the
 * form, attaches font styles to the title labels, then calls UpdateLicenseInformation. That method
 * runs again after the enter-key dialog closes, so the text box and both optional links follow the
 * protector's current state. UpdateCommunityLicenseWarning uses registration, license type and
 * domain-join status to decide whether the community warning and the vote link appear. Both link
 * handlers open the address stored in the clicked link's data.
 */
using System;
using System.Windows.Forms;
using PriveLix.Utils;
using PriveLix.UI;

namespace PriveLix.Core.Licensing {
    public partial class LicenseInformationDialog : Form {
        private readonly IProtector protector;

        public LicenseInformationDialog( IProtector protector ) {
            this.protector = protector;

            this.InitializeComponent();

            TweakControlFontStyle.Attach( this.lblCurrentLicenseKey, System.Drawing.FontStyle.Bold );
            TweakControlFontStyle.Attach( this.lblBuyTitle, System.Drawing.FontStyle.Bold );
            TweakControlFontStyle.Attach( this.lblEnterLicenseTitle, System.Drawing.FontStyle.Bold );
            TweakControlFontStyle.Attach( this.lblCommunityWarning, System.Drawing.FontStyle.Regular );

            this.UpdateLicenseInformation();
        }

        private void btnEnterLicense_Click( object sender, EventArgs e ) {
            // The dialog is modal and is disposed when it closes. The refresh below runs whether
            // or not a key was entered.
            using ( var dialog = new EnterLicenseDialog( this.protector ) ) {
                dialog.ShowDialog( this );
            }

            this.UpdateLicenseInformation();
        }

        /// <summary>
        /// True when no license is registered, or when the registered one is pregenerated according
        /// to LicenseVerificator. Only the community warning uses this.
        /// </summary>
        private bool IsFakeLicenseInstalled() {
            if ( !protector.IsRegistered() ) {
                return true;
            }

            if ( ( this.protector.IsRegistered() ) && ( LicenseVerificator.IsPregenerated( this.protector.GetCurrentLicense() ) ) ) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rules: an unregistered protector gives false. Academic and Community give true.
        /// Evaluation gives true only with Capacity 1. CommunityTrial gives true only after its
        /// start time plus 30 days.
        /// </summary>
        private bool ShowVoteForUsLink() {
            if ( !protector.IsRegistered() ) {
                return false;
            }

            var license = protector.GetCurrentLicense();

            if ( license.Type == LicenseType.Academic ) {
                return true;
            }

            if ( license.Type == LicenseType.Evaluation && license.Capacity == 1 ) {
                return true;
            }

            if ( license.Type == LicenseType.Community ) {
                return true;
            }

            // DateTime.MinValue counts as no start time, which hides the link. The start is
            // compared against UtcNow, so a trial started at noon shows the link from just after
            // noon 30 days later.
            if ( license.Type == LicenseType.CommunityTrial && license.StartTime != DateTime.MinValue ) {
                var vote_period_start = license.StartTime.AddDays( 30 );

                if ( DateTime.UtcNow > vote_period_start ) {
                    return true;
                }
            }

            return false;
        }

        private void UpdateCommunityLicenseWarning() {
            var domain_join_status = protector.GetDomainJoinStatus();

            // The warning appears only when the fake-license check holds and the status is Joined
            // or Unknown, and each of those statuses picks its own prompt text. Any other status
            // hides both the icon and the label.
            if ( this.IsFakeLicenseInstalled() && ( domain_join_status == DomainJoinStatus.Joined || domain_join_status == DomainJoinStatus.Unknown ) ) {
                if ( domain_join_status == DomainJoinStatus.Joined ) {
                    SetupLearnMoreLink( this.lblCommunityWarning, LicenseInformationPrompts.CommunityLicenseWarningIfDomainStatusJoined(), SiteLinks.CommunityLicenseLearnMoreUrl );
                }

                if ( domain_join_status == DomainJoinStatus.Unknown ) {
                    SetupLearnMoreLink( this.lblCommunityWarning, LicenseInformationPrompts.CommunityLicenseWarningIfDomainStatusUnknown(), SiteLinks.CommunityLicenseLearnMoreUrl );
                }

                this.picCommunityWarning.Visible = true;
                this.lblCommunityWarning.Visible = true;
            } else {
                this.picCommunityWarning.Visible = false;
                this.lblCommunityWarning.Visible = false;
            }

            // The vote link is decided independently of the warning, so both can be visible at
            // once.
            if ( this.ShowVoteForUsLink() ) {
                SetupVoteForUsLink( this.lblVoteForUsLink, LicenseInformationPrompts.VoteForUs(), SiteLinks.VoteForUsUrl );
                this.lblVoteForUsLink.Visible = true;
            } else {
                this.lblVoteForUsLink.Visible = false;
            }
        }

        private void UpdateLicenseInformation() {
            // The license is formatted against the current UTC time before the links are
            // refreshed, and the links query the protector again.
            string licenseInformation = LicenseInformationFormatter.FormatTabbed( protector.GetCurrentLicense(), System.DateTime.UtcNow, true );
            this.tbLicenseInformation.Text = licenseInformation;

            this.UpdateCommunityLicenseWarning();
        }

        /// <summary>
        /// Only the appended 'Learn more...' is clickable. For example, a 20-character text gives a
        /// link that starts at 21, after the space, runs for 13 characters and carries url as
        /// LinkData.
        /// </summary>
        private static void SetupLearnMoreLink( LinkLabel link, string text, string url ) {
            link.Text = text + " Learn more...";
            // Clearing first removes the label's default link and any link left by an earlier
            // refresh, because this can run more than once.
            link.Links.Clear();
            link.Links.Add( text.Length + 1, "Learn more...".Length, url );
        }

        private static void SetupVoteForUsLink( LinkLabel link, String text, String url ) {
            link.Text = text;
            link.Links.Clear();
            // The whole text becomes a single link that carries url.
            link.Links.Add( 0, text.Length, url );
        }

        /// <summary>
        /// Starts the fixed purchase address through Process.Start.
        /// </summary>
        private void btnGetLicense_Click( object sender, EventArgs e ) {
            System.Diagnostics.Process.Start( "http://www.vendor.example/product/purchase/" );
        }

        private void OnCommunityLearnMore( object sender, LinkLabelLinkClickedEventArgs e ) {
            // LinkData was set to a string url by SetupLearnMoreLink, so the cast holds.
            System.Diagnostics.Process.Start( (string)e.Link.LinkData );
        }

        private void OnVoteForUsClick( object sender, LinkLabelLinkClickedEventArgs e ) {
            System.Diagnostics.Process.Start( (string)e.Link.LinkData );
        }
    }
}
