/*
 * Code-behind for a modal dialog that collects what is needed to get a solution. It binds to a
 * view model and forwards button clicks to it. Each handler calls the view model inside a try
 * block and shows a caught failure in an error message box titled with the product name. The OK
 * handler closes the window only after the asynchronous get succeeds, and maps specific failure
 * reasons to focusing the field at fault.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Microsoft.VisualStudio.PlatformUI;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    /// <summary>
    /// Interaction logic for GetSolutionView.xaml
    /// </summary>
    public partial class GetSolutionView : DialogWindow, IDialogView
    {
        readonly IGetSolutionViewModel viewModel;

        public GetSolutionView(IGetSolutionViewModel viewModel)
        {
            this.viewModel = viewModel;
            this.DataContext = viewModel;

            InitializeComponent();
        }

        /// <summary>
        /// Explicit IDialogView member that forwards to the DialogWindow's ShowModal, so callers
        /// holding only the interface can open the dialog modally.
        /// </summary>
        void IDialogView.ShowModal()
        {
            this.ShowModal();
        }

        void RepositoryUrl_Loaded(object sender, RoutedEventArgs e)
        {
            this.ctlRepositoryURL.Focus();
        }

        void BrowseRepository_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.viewModel.BrowseRepository();
            }
            catch (Exception ex)
            {
                string message = ExceptionMessageRetriever.GetMessage(ex);
                MessageBox.Show(this, message, "PriveLix", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        void BrowseLocationBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The view model receives the window's native handle from WindowInteropHelper
                // rather than the WPF window object itself.
                this.viewModel.BrowseLocation(new WindowInteropHelper(this).Handle);
            }
            catch (Exception ex)
            {
                string message = ExceptionMessageRetriever.GetMessage(ex);
                MessageBox.Show(this, message, "PriveLix", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        void GetStarted_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(this.viewModel.GetStartedLink);
            }
            catch (Exception ex)
            {
                string message = ExceptionMessageRetriever.GetMessage(ex);
                MessageBox.Show(this, message, "PriveLix", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        async void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await this.viewModel.GetSolutionAsync();
                // Reached only when GetSolutionAsync completes without throwing; a failure keeps
                // the dialog open unless it is a cancellation.
                this.Close();
            }
            catch (GetSolutionException ex)
            {
                // Known reasons move focus to the field at fault. WcRootIsNotEmpty only refocuses
                // the location box and shows no message, while every other reason, including ones
                // not listed here, gets the error box.
                bool showError = true;
                if (ex.Reason == GetSolutionExceptionReason.RepositoryUrlIsNotSpecified)
                {
                    this.ctlRepositoryURL.Focus();
                }
                else if (ex.Reason == GetSolutionExceptionReason.WcRootIsNotSpecified ||
                         ex.Reason == GetSolutionExceptionReason.WcRootDoesNotExist)
                {
                    this.tbLocation.Focus();
                }
                else if (ex.Reason == GetSolutionExceptionReason.WcRootIsNotEmpty)
                {
                    showError = false;

                    this.tbLocation.Focus();
                }

                if (showError)
                {
                    string message = ExceptionMessageRetriever.GetMessage(ex);
                    MessageBox.Show(this, message, "PriveLix", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                // A cancellation is treated as leaving the dialog, so it closes without a message.
                if (ExceptionMessageRetriever.IsCanceledError(ex))
                {
                    this.Close();
                    return;
                }

                string message = ExceptionMessageRetriever.GetMessage(ex);
                MessageBox.Show(this, message, "PriveLix", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        void UIElement_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting all on focus lets typing replace a field's whole contents; sources other
            // than a TextBox are ignored.
            if (e.Source is TextBox)
            {
                ((TextBox)e.Source).SelectAll();
            }
        }
    }
}
