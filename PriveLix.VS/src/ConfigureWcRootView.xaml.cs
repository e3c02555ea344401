/*
 * Code-behind for a modal Visual Studio dialog bound to an IConfigureWcRootViewModel, which it
 * also uses as its DataContext. The button and checkbox handlers pass each user action to the view
 * model. Instances are built only through Create, which returns them as IDialogView. Every handler
 * catches any exception and shows its message in an error box owned by this window, so a failure
 * never escapes a WPF event.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Microsoft.VisualStudio.PlatformUI;
using PriveLix.Core;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    public partial class ConfigureWcRootView : DialogWindow, IDialogView
    {
        private readonly IConfigureWcRootViewModel viewModel;

        public static IDialogView Create(IConfigureWcRootViewModel viewModel)
        {
            return new ConfigureWcRootView(viewModel);
        }

        private ConfigureWcRootView(IConfigureWcRootViewModel viewModel)
        {
            this.viewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();
        }

        void IDialogView.ShowModal()
        {
            ShowModal();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The themed style is looked up and assigned before the base call, so it is in place
            // as soon as the native window exists. If the key cannot be resolved, TryFindResource
            // returns null and the style is cleared.
            Style = (Style)TryFindResource(ThemedDialogResources.ThemedDialogStyleKey);
            base.OnSourceInitialized(e);
        }

        private void OkBtn_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                // A false result leaves the dialog open, so the view model can reject the input
                // and let the user fix it.
                if (viewModel.CommitChanges())
                {
                    Close();
                }
            }
            catch (Exception exception)
            {
                var message = ExceptionMessageRetriever.GetMessage(exception);
                MessageBox.Show(this, message, "PriveLix", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BrowseBtn_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                // The Win32 handle only exists once the source is initialized; by the time a user
                // can click it, the window is on screen.
                viewModel.Browse(new WindowInteropHelper(this).Handle);
            }
            catch (Exception exception)
            {
                var message = ExceptionMessageRetriever.GetMessage(exception);
                MessageBox.Show(this, message, "PriveLix", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void AutomaticMode_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                // A click has already flipped the checkbox, so this is its new state, and that
                // state is what ChangeMode receives.
                var manualMode = ctlAutomaticMode.IsChecked.Value;
                if (!viewModel.ChangeMode(manualMode))
                {
                    // If the view model refuses the change, the checkbox is set back to the
                    // opposite value, which undoes the click.
                    ctlAutomaticMode.IsChecked = !manualMode;
                }
            }
            catch (Exception exception)
            {
                var message = ExceptionMessageRetriever.GetMessage(exception);
                MessageBox.Show(this, message, "PriveLix", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void MoreInformation_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(viewModel.MoreInformationLink);
            }
            catch (Exception exception)
            {
                var message = ExceptionMessageRetriever.GetMessage(exception);
                MessageBox.Show(this, message, "PriveLix", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
