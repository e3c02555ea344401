/*
 * Bindable model of a progress dialog: a title, main and secondary messages, and cancellation.
 */
using System.ComponentModel;
using System.Threading;

namespace PriveLix.VS.Interface
{
    public interface IOperationStatusViewModel : INotifyPropertyChanged
    {
        string Title { get; }

        string ProgressMessage { get; }

        string SubprogressMessage { get; }

        bool IsCancellationSupported { get; }

        /// <summary>
        /// Work started with this model checks this token to see whether Cancel was requested.
        /// </summary>
        CancellationToken CancellationToken { get; }

        void SetProgressMessage(string message);

        void SetSubprogressMessage(string message);

        void Cancel();
    }
}
