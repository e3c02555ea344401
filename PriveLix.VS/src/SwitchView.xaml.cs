/*
 * A modal dialog that switches the working copy to a URL the user types or browses to. Its width
 * is restored from the view model when it opens and saved back on close. Browse and Switch report
 * any failure and keep the dialog open, and a successful switch closes it.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    /// <summary>
    /// Switches the working copy to the URL the user enters or browses to.
    /// </summary>
    public partial class SwitchView : IDialogView
    {
        private readonly ISwitchViewModel viewModel;

        public static IDialogView Create(ISwitchViewModel viewModel)
        {
            return new SwitchView(viewModel);
        }

        private SwitchView(ISwitchViewModel viewModel)
        {
            this.viewModel = viewModel;
            DataContext = viewModel;

            InitializeComponent();

            // A width of zero or less means none was saved, so the width from the XAML is kept.
            double width = viewModel.GetWindowWidth();
            if (width > 0)
                Width = width;
        }

        void IDialogView.ShowModal()
        {
            ShowModal();
        }

        protected override void OnClosed(EventArgs e)
        {
            // This saves the width after every close, whichever way it happened, and
            // GetWindowWidth hands it back the next time the dialog opens.
            viewModel.SetWindowWidth(ActualWidth);
            base.OnClosed(e);
        }

        private void BrowseBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window handle lets the browse dialog open as a child of this window. The
                // handle exists only once this window has been shown.
                viewModel.Browse(new WindowInteropHelper(this).Handle);
            }
            catch (Exception ex)
            {
                ErrorUtils.ReportException(this, ex);
            }
        }

        private void SwitchBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Close runs only after Switch returns, so a failed switch leaves the dialog open
                // with its input.
                viewModel.Switch();
                Close();
            }
            catch (Exception ex)
            {
                ErrorUtils.ReportException(this, ex);
            }
        }
    }
}
