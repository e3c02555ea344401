/*
 * Progress dialog for an operation described by an IOperationStatusViewModel. While the view model
 * supports cancellation, a user's request to close cancels the operation instead of closing the
 * window. The window then closes only through IOperationStatusView.Close, which clears
 * preventClosing first.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.VisualStudio.PlatformUI;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    public partial class OperationStatusView : DialogWindow, IOperationStatusView
    {
        public static IOperationStatusView Create(IOperationStatusViewModel viewModel)
        {
            return new OperationStatusView(viewModel);
        }

        private readonly IOperationStatusViewModel viewModel;

        /// <summary>
        /// Stays true until IOperationStatusView.Close. While it is true and cancellation is
        /// supported, every close attempt calls Cancel again.
        /// </summary>
        private bool preventClosing = true;

        private OperationStatusView(IOperationStatusViewModel viewModel)
        {
            this.viewModel = viewModel;
            this.DataContext = viewModel;

            this.InitializeComponent();
        }

        void IDialogView.ShowModal()
        {
            this.ShowModal();
        }

        void IOperationStatusView.Close()
        {
            this.preventClosing = false;
            this.Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (this.viewModel.IsCancellationSupported && this.preventClosing)
            {
                this.viewModel.Cancel();
                e.Cancel = true;
            }
            else
            {
                base.OnClosing(e);
            }
        }

        private void ProgressMessage_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // MinHeight only grows, so the message keeps its tallest height. A message that
            // shrinks from 32 to 16 units tall still occupies 32.
            if (e.NewSize.Height > e.PreviousSize.Height)
                this.tbProgressMessage.MinHeight = e.NewSize.Height;
        }
    }
}
