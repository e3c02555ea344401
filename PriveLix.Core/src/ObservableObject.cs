namespace PriveLix.Utils
{
    // The name the view models and the host's tool windows use for PriveLix.Core.ViewModelBase.
    public class ObservableObject : PriveLix.Core.ViewModelBase
    {
    }
}
