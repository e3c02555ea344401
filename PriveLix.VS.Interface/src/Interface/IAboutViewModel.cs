namespace PriveLix.VS.Interface {
  using System.ComponentModel;

  public interface IAboutViewModel: INotifyPropertyChanged {
    string Version { get; }

    string Copyright { get; }

    string LicenseInfo { get; }

    string SubscribeForUpdatesLink { get; }

    string ProvideFeedbackLink { get; }
  }
}
