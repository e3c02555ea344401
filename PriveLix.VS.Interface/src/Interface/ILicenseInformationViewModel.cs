/*
 * Model of the license information dialog; CreateEnterLicenseViewModel supplies the model for the
 * enter-license dialog.
 */
using System.ComponentModel;

namespace PriveLix.VS.Interface
{
    public interface ILicenseInformationViewModel : INotifyPropertyChanged
    {
        string VoteForUsLink { get; }

        string CommunityLicenseWarningLink { get; }

        void GetLicense();

        IEnterLicenseViewModel CreateEnterLicenseViewModel();
    }
}
