/*
 * The view model of the licence key entry view (009 EnterLicenseView, opened from the licence information view): the
 * key typed in, registered through the Protector as EnterLicenseDialog does; a key the Protector refuses keeps the view
 * open with the dialog's message.
 */
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public sealed class EnterLicenseViewModel : ObservableObject, IEnterLicenseViewModel
    {
        private readonly IProtector protector;
        private readonly IUIFactory uiFactory;

        private string key = string.Empty;
        public string Key
        {
            get { return this.key; }
            set { this.SetProperty(ref this.key, value ?? string.Empty); }
        }

        public EnterLicenseViewModel(IProtector protector, IUIFactory uiFactory)
        {
            this.protector = protector;
            this.uiFactory = uiFactory;
        }

        public bool ApplyLicense()
        {
            if (this.protector.RegisterKey(this.key))
                return true;

            this.uiFactory.ShowMessageBox("The license key is not valid.", MessageBoxConstants.Image.Error);
            return false;
        }
    }
}
