/*
 * Bindable model for entering a license; ApplyLicense applies it and returns a bool.
 */
using System.ComponentModel;

namespace PriveLix.VS.Interface
{
    public interface IEnterLicenseViewModel : INotifyPropertyChanged
    {
        bool ApplyLicense();
    }
}
