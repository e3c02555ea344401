/*
 * Shows the about dialog bound to an IAboutViewModel, which supplies the two web addresses the
 * dialog can open. A mouse press anywhere closes the window. Any key also closes it, except a
 * modifier, Tab, a Windows key or the Apps key. The link buttons pass the view model's addresses
 * to Process.Start and show any failure in a message box owned by this dialog. The legal notices
 * button opens a further modal dialog.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Microsoft.VisualStudio.PlatformUI;
using PriveLix.Core;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    public partial class AboutView : DialogWindow, IDialogView
    {
        /// <summary>
        /// The constructor is private, so callers that only know IDialogView build the view through
        /// this factory.
        /// </summary>
        public static IDialogView Create(IAboutViewModel viewModel)
        {
            return new AboutView(viewModel);
        }

        readonly IAboutViewModel viewModel;
        
        private AboutView(IAboutViewModel viewModel) {
            this.viewModel = viewModel;
            // DataContext is set before InitializeComponent so that bindings declared in the
            // markup resolve against the view model as soon as they are created.
            DataContext = viewModel;
            this.InitializeComponent();
        }

        void IDialogView.ShowModal()
        {
            this.ShowModal();
        }

        private void DialogWindow_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void DialogWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Pressing a modifier alone (Alt arrives as Key.System), Tab, Windows or Apps returns
            // early and leaves the window open; every other key falls through to Close.
            switch (e.Key)
            {
                case Key.LeftAlt:
                case Key.RightAlt:
                case Key.System:
                case Key.LeftShift:
                case Key.RightShift:
                case Key.LeftCtrl:
                case Key.RightCtrl:
                case Key.CapsLock:
                case Key.Tab:
                case Key.LWin:
                case Key.RWin:
                case Key.Apps:
                    return;
            }

            this.Close();
        }

        private void OpenLink(string link)
        {
            try
            {
                Process.Start(link);
            }
            catch (Exception exception)
            {
                // Errors from Process.Start, such as a link no program can open, become a message
                // box instead of escaping the click handler.
                var message = ExceptionMessageRetriever.GetMessage(exception);

                MessageBox.Show(this,
                    message,
                    "PriveLix",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void SubscribeForUpdates_Click(object sender, RoutedEventArgs e)
        {
            this.OpenLink(this.viewModel.SubscribeForUpdatesLink);
        }

        private void ProvideFeedback_Click(object sender, RoutedEventArgs e)
        {
            this.OpenLink(this.viewModel.ProvideFeedbackLink);
        }

        private void LegalNotices_Click(object sender, RoutedEventArgs e)
        {
            var view = new LegalNoticesView();

            view.ShowModal();
        }
    }
}
