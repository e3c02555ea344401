/*
 * Code-behind for a modal dialog about a working-copy conflict, bound to a view model. A link
 * click opens the view model's knowledge-base address through Process.Start and reports any
 * failure in an error box. OK records acceptance on the view model before closing.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Microsoft.VisualStudio.PlatformUI;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    /// <summary>
    /// Interaction logic for SwitchConflictView.xaml
    /// </summary>
    public partial class SwitchConflictView : DialogWindow, IDialogView
    {
        readonly IWcConflictViewModel viewModel;

        public SwitchConflictView(IWcConflictViewModel viewModel)
        {
            this.viewModel = viewModel;
            this.DataContext = viewModel;

            InitializeComponent();
        }

        void IDialogView.ShowModal()
        {
            this.ShowModal();
        }

        void KnowledgeBaseArticle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(this.viewModel.KnowledgeBaseArticleLink);
            }
            catch (Exception ex)
            {
                string message = ExceptionMessageRetriever.GetMessage(ex);
                MessageBox.Show(this, message, "PriveLix", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only the OK button sets Accepted here; closing the window another way leaves it as
            // the view model had it.
            this.viewModel.Accepted = true;
            this.Close();
        }
    }
}
