using System.ComponentModel;

namespace PriveLix.VS.Interface
{
    /// <summary>
    /// The model of the status view shown while TortoiseSVN runs.
    /// </summary>
    public interface ITortoiseSvnRunningViewModel : INotifyPropertyChanged
    {
    }
}
