/*
 * A modal dialog that lists the view model's solutions and stores the one picked as its Result.
 * Closing it any other way leaves Result as it was.
 */
using System.Windows;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    /// <summary>
    /// Lets the user pick one of the view model's solutions; the pick becomes its Result.
    /// </summary>
    public partial class SelectSolutionView : IDialogView
    {
        private readonly ISelectSolutionViewModel viewModel;

        public static IDialogView Create(ISelectSolutionViewModel viewModel)
        {
            return new SelectSolutionView(viewModel);
        }

        private SelectSolutionView(ISelectSolutionViewModel viewModel)
        {
            this.viewModel = viewModel;
            DataContext = viewModel;

            InitializeComponent();
        }

        void IDialogView.ShowModal()
        {
            ShowModal();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, or with an item of another type, OK does nothing and the
            // dialog stays open.
            if (ctlItems.SelectedItem is ISelectSolutionItem item)
            {
                viewModel.Result = item;
                Close();
            }
        }
    }
}
