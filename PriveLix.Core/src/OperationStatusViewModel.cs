/*
 * Holds the title, progress texts and optional cancellation of a running operation for display.
 * Setting a message and calling Cancel both go through the observable base, so bindings refresh.
 * Once cancelled, ProgressMessage shows the cancellation text, SubprogressMessage is empty, and
 * further message updates are dropped.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class OperationStatusViewModel : ObservableObject, IOperationStatusViewModel, IDisposable
    {
        public OperationStatusViewModel(string title, bool cancellationEnabled = true, string cancellationMessage = "Cancelling...")
        {
            // Without cancellation there is no source: the token is CancellationToken.None,
            // IsCancellationSupported is false and Cancel does nothing.
            if (cancellationEnabled)
                cancellationTokenSource = new CancellationTokenSource();
            else
                cancellationTokenSource = null;

            this.cancellationMessage = cancellationMessage;
            Title = title;
        }


        /// <summary>
        /// Reading Token from a disposed CancellationTokenSource throws ObjectDisposedException, so
        /// the message and token properties should not be read after Dispose.
        /// </summary>
        public void Dispose()
        {
            cancellationTokenSource?.Dispose();
        }

        public string Title { get; }

        public string ProgressMessage => GetCancellationToken().IsCancellationRequested ? cancellationMessage : progressMessage;

        public string SubprogressMessage => GetCancellationToken().IsCancellationRequested ? "" : subprogressMessage;

        public bool IsCancellationSupported => cancellationTokenSource != null;

        public CancellationToken CancellationToken => GetCancellationToken();

        public void SetProgressMessage(string message)
        {
            SetProgressProperty(ref progressMessage, message, nameof(ProgressMessage));
        }

        public void SetSubprogressMessage(string message)
        {
            SetProgressProperty(ref subprogressMessage, message, nameof(SubprogressMessage));
        }

        public void Cancel()
        {
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();

                // The getters now return different values without any field changing, so the
                // change notifications are raised by hand.
                NotifyPropertyChanged(nameof(ProgressMessage));
                NotifyPropertyChanged(nameof(SubprogressMessage));
            }
        }


        private CancellationToken GetCancellationToken()
        {
            if (cancellationTokenSource == null)
                return CancellationToken.None;
            return cancellationTokenSource.Token;
        }

        /// <summary>
        /// After cancellation the updates are discarded, not stored, so messages set while
        /// cancelling never appear later.
        /// </summary>
        private void SetProgressProperty(ref string field, string newValue, [CallerMemberName] string propertyName = "")
        {
            if (!GetCancellationToken().IsCancellationRequested)
            {
                SetProperty(ref field, newValue, propertyName);
            }
        }


        private readonly CancellationTokenSource? cancellationTokenSource;
        private readonly string cancellationMessage;
        private string progressMessage = "";
        private string subprogressMessage = "";
    }
}
