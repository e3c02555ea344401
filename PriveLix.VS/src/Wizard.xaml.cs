/*
 * Hosts a multi-page wizard whose view model is built asynchronously. The window opens at once on
 * a placeholder view model marked as initializing. It switches to the real one when the task from
 * the factory completes, and reports the error and closes if that task fails. Navigation commands
 * forward to the view model, and the window closes itself when the view model raises
 * RunNextAction. The confirmation page applies the changes under a modal progress wait.
 * ContentWizardViewModel<T> forwards summary, progress and apply calls to a content view model.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Threading;
using PriveLix.Utils;
using PriveLix.VS.Interface;

using ObservableObject = PriveLix.Utils.ObservableObject;
namespace PriveLix.VS
{
    /// <summary>
    /// Placeholder DataContext shown while the real view model loads. It has no pages and an empty
    /// summary, and applying it is not supported.
    /// </summary>
    internal sealed class InitializingWizardViewModel : WizardViewModel
    {
        public override Boolean IsInitializing => true;

        public override System.Collections.Generic.IEnumerable<IWizardSummaryItemViewModel> GetSummary()
        {
            return Array.Empty<IWizardSummaryItemViewModel>();
        }

        public override IOperationStatusViewModel CreateApplyStatusViewModel()
        {
            throw new NotSupportedException();
        }

        protected override Task ApplyToModelAsync(IOperationStatusViewModel viewModel)
        {
            throw new NotSupportedException();
        }

        protected override WizardPage[] ConstructContent()
        {
            return Array.Empty<WizardPage>();
        }
    }

    internal sealed partial class Wizard : DialogWindow, IDialogView
    {
        private readonly JoinableTaskFactory jtf;
        private readonly JoinableTask<WizardViewModel> viewModelTask;
        private WizardViewModel viewModel;

        public static IDialogView Create(Func<Task<WizardViewModel>> viewModelFunc)
        {
            return new Wizard(viewModelFunc);
        }

        private Wizard(Func<Task<WizardViewModel>> viewModelFunc)
        {
            jtf = ThreadHelper.JoinableTaskFactory;
            // Starts the factory at once on Visual Studio's JoinableTaskFactory, so loading
            // overlaps window creation.
            viewModelTask = jtf.RunAsync(viewModelFunc);

            viewModel = new InitializingWizardViewModel();
            DataContext = viewModel;

            InitializeComponent();
        }

        public WizardViewModel ViewModel => viewModel;

        protected override async void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            try
            {
                // A task that has already finished is read directly, so the swap happens without
                // yielding. A faulted task then throws on Result, and that exception is caught
                // below like an awaited one.
                if (viewModelTask.IsCompleted)
                {
                    viewModel = viewModelTask.Task.Result;
                }
                else
                {
                    viewModel = await viewModelTask;
                }

                // The handler is attached before InitializeContent, so any RunNextAction change
                // raised during content setup is not missed.
                viewModel.PropertyChanged += OnViewModelPropertyChanged;
                viewModel.InitializeContent();

                // DataContext is replaced only after the content is initialized, so bindings move
                // from the placeholder straight to a ready view model.
                DataContext = viewModel;
            }
            catch (Exception exception)
            {
                ErrorUtils.ReportException(this, exception);
                // The task has already completed here, faulted, so OnClosing does not cancel this
                // close.
                Close();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // if the async init is still running, don't close the dialog until it's done
            if (!viewModelTask.IsCompleted)
            {
                // Close requests made during loading, including one from the user, are silently
                // ignored until the task completes.
                e.Cancel = true;
                return;
            }

            base.OnClosing(e);
        }

        private void OnViewModelPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // WizardResultPage sets RunNextAction to true from its next-action link, and this
            // handler turns that into closing the dialog.
            if (e.MatchProperty("RunNextAction") && viewModel.RunNextAction)
            {
                Close();
            }
        }

        private void OnPrevCommandExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                viewModel.GotoPrevPage();
            }
            catch (Exception exception)
            {
                ErrorUtils.ReportException(this, exception);
            }
        }

        private void OnNextCommandExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                viewModel.GotoNextPage();
            }
            catch (Exception exception)
            {
                ErrorUtils.ReportException(this, exception);
            }
        }

        private void OnActionCommandExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The action command advances the wizard in the same way as the Next command.
                viewModel.GotoNextPage();
            }
            catch (Exception exception)
            {
                ErrorUtils.ReportException(this, exception);
            }
        }

        private void OnGotoPageCommandExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The command parameter must be a WizardPage. Any other type throws an invalid
                // cast, which is reported like any other navigation error.
                var page = (WizardPage)e.Parameter;
                viewModel.GotoPage(page);
            }
            catch (Exception exception)
            {
                ErrorUtils.ReportException(this, exception);
            }
        }

        void IDialogView.ShowModal()
        {
            ShowModal();
        }
    }

    internal sealed partial class WizardConfirmationPage
    {
        private readonly WizardViewModel viewModel;

        public WizardConfirmationPage(WizardViewModel viewModel)
            : base(viewModel)
        {
            this.viewModel = viewModel;
            InitializeComponent();
        }

        public override void OnSetActive()
        {
            // The summary is reloaded each time the page becomes active, so it reflects choices
            // made on earlier pages.
            ctlSummary.ItemsSource = viewModel.GetSummary();
        }

        public override Boolean OnNext()
        {
            try
            {
                var statusViewModel = viewModel.CreateApplyStatusViewModel();
                // The status view model is disposed only if it implements IDisposable. Otherwise
                // the cast yields null and the using block skips disposal.
                using (statusViewModel as IDisposable)
                {
                    var applyTask = viewModel.ApplyAsync(statusViewModel);
                    // Blocks in a modal wait until the apply task finishes, showing progress
                    // through the status view model.
                    OperationStatusUtils.WaitModal(applyTask, statusViewModel);
                }

                return true;
            }
            catch (Exception exception)
            {
                // A cancellation keeps the wizard on this page without an error. Any other
                // exception goes back to the caller, unlike WizardPage.OnNext, which reports it
                // itself.
                if (exception.IsCanceledError())
                {
                    // Report cancel.
                    return false;
                }

                throw;
            }
        }
    }

    /// <summary>
    /// Base for wizards whose summary, progress view model and apply step all come from a single
    /// content view model of type T.
    /// </summary>
    internal abstract class ContentWizardViewModel<T> : WizardViewModel
        where T : IWizardContentViewModel
    {
        public T ContentViewModel { get; }

        protected ContentWizardViewModel(T contentViewModel)
        {
            ContentViewModel = contentViewModel;
        }

        public override System.Collections.Generic.IEnumerable<IWizardSummaryItemViewModel> GetSummary()
        {
            return ContentViewModel.GetSummary();
        }

        public override IOperationStatusViewModel CreateApplyStatusViewModel()
        {
            return ContentViewModel.CreateApplyStatusViewModel();
        }

        protected override async Task ApplyToModelAsync(IOperationStatusViewModel viewModel)
        {
            await ContentViewModel.ApplyToModelAsync(viewModel);
        }
    }

    internal sealed class WizardNextActionViewModel : ObservableObject
    {
        /// <summary>
        /// A factory that builds the view model for a follow-up wizard. InvokeAction calls it anew
        /// each time, so each call starts fresh work.
        /// </summary>
        private readonly Func<Task<WizardViewModel>> action;

        public WizardNextActionViewModel(String title, String description, Func<Task<WizardViewModel>> action)
        {
            this.action = action;
            Title = title;
            Description = description;
        }

        public String Title { get; }
        public String Description { get; }

        public Task<WizardViewModel> InvokeAction()
        {
            return action();
        }
    }
}
