/*
 * Holds the state of a wizard window. A derived class supplies the pages through ConstructContent,
 * and InitializeContent installs them and selects the first page that is both available and
 * participating. The Prev, Next and GotoPage paths then move CurrentPage, skipping any page that
 * fails either test. Each change of CurrentPage raises notices for the two Can properties and
 * calls the new page's OnSetActive. Moving forward first runs the current page's OnNext, which can
 * block the move, and moving back is refused on a result page. ApplyAsync hands the work to the
 * derived ApplyToModelAsync, using a status view model the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.VisualStudio.Imaging.Interop;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    /// <summary>
    /// The commands of the wizard window's buttons and page list (bound in Wizard.xaml).
    /// </summary>
    internal static class WizardCommands
    {
        /// <summary>
        /// The first argument is the display text and the second is the command name; all four
        /// commands name this class as their owner type.
        /// </summary>
        public static readonly RoutedUICommand Prev = new RoutedUICommand("< Previous", "Prev", typeof(WizardCommands));
        public static readonly RoutedUICommand Next = new RoutedUICommand("Next >", "Next", typeof(WizardCommands));
        public static readonly RoutedUICommand Action = new RoutedUICommand("Finish", "Action", typeof(WizardCommands));
        public static readonly RoutedUICommand GotoPage = new RoutedUICommand("Go to page", "GotoPage", typeof(WizardCommands));
    }

    /// <summary>
    /// The model of the wizard window: its pages (built by the derived wizard), the page shown, moving
    /// between pages (a page may refuse to be left through OnNext), and applying what the pages collected.
    /// </summary>
    internal abstract class WizardViewModel : PriveLix.Utils.ObservableObject
    {
        /// <summary>
        /// Starts empty so that Pages, FindPage and IndexOfCurrentPage work before
        /// InitializeContent runs, returning no page and -1 instead of failing on null.
        /// </summary>
        private WizardPage[] pages = Array.Empty<WizardPage>();
        private WizardPage currentPage;
        private bool runNextAction;

        public virtual bool IsInitializing => false;

        public virtual string Title => string.Empty;

        public virtual string ResultTitle => string.Empty;

        public virtual string ConfirmationLabelText => string.Empty;

        public virtual string ConfirmationDescription => string.Empty;

        public virtual ImageMoniker Image => default(ImageMoniker);

        public IReadOnlyList<WizardPage> Pages => pages;

        public WizardPage CurrentPage
        {
            get => currentPage;
            private set
            {
                // SetProperty reports whether the value changed, so assigning the same page again
                // neither re-raises the Can notices nor calls OnSetActive a second time.
                if (SetProperty(ref currentPage, value))
                {
                    NotifyPropertyChanged(nameof(CanGotoPrevPage));
                    NotifyPropertyChanged(nameof(CanGotoNextPage));
                    // Skipped when the new value is null, which happens when InitializeContent
                    // finds no qualifying page.
                    currentPage?.OnSetActive();
                }
            }
        }

        /// <summary>
        /// Searches backwards from the page before the current one. With no current page the index
        /// is -1, the search starts at -2 and finds nothing, so the result is false. A result page
        /// blocks going back even when earlier pages exist.
        /// </summary>
        public bool CanGotoPrevPage => FindPage(IndexOfCurrentPage() - 1, -1) != null && !(currentPage?.IsResultPage ?? false);

        /// <summary>
        /// With no current page the search starts at index 0, so this is true whenever any page
        /// qualifies, although GotoNextPage does nothing without a current page.
        /// </summary>
        public bool CanGotoNextPage => FindPage(IndexOfCurrentPage() + 1, 1) != null;

        public bool RunNextAction
        {
            get => runNextAction;
            set => SetProperty(ref runNextAction, value);
        }

        public void InitializeContent()
        {
            pages = ConstructContent();
            NotifyPropertyChanged(nameof(Pages));
            CurrentPage = FindPage(0, 1);
        }

        public void GotoNextPage()
        {
            // OnNext runs before the next page is looked up, so a page can check or store its
            // input and veto the move by returning false.
            if (currentPage == null || !currentPage.OnNext())
            {
                return;
            }

            // Given pages A, B and C where B is unavailable, the search from A (index 0) starts at
            // 1, passes over B and returns C. If no later page qualifies, the current page stays
            // even though OnNext has already run.
            var next = FindPage(IndexOfCurrentPage() + 1, 1);
            if (next != null)
            {
                CurrentPage = next;
            }
        }

        public void GotoPrevPage()
        {
            // Going back calls no hook on the page being left.
            if (CanGotoPrevPage)
            {
                CurrentPage = FindPage(IndexOfCurrentPage() - 1, -1);
            }
        }

        /// <summary>
        /// Goes back to an earlier page (the page list); forward only page by page, so that each page's OnNext runs.
        /// </summary>
        public void GotoPage(WizardPage page)
        {
            // A page missing from the array, including null, gives -1 and fails the first test
            // before its properties are read. The test index < current blocks jumps to the current
            // page or forward.
            int index = Array.IndexOf(pages, page);
            if (index >= 0 && index < IndexOfCurrentPage() && CanGotoPrevPage && page.IsAvailable && page.IsParticipating)
            {
                CurrentPage = page;
            }
        }

        public Task ApplyAsync(IOperationStatusViewModel viewModel)
        {
            return ApplyToModelAsync(viewModel);
        }

        public abstract IEnumerable<IWizardSummaryItemViewModel> GetSummary();

        public abstract IOperationStatusViewModel CreateApplyStatusViewModel();

        protected abstract Task ApplyToModelAsync(IOperationStatusViewModel viewModel);

        protected abstract WizardPage[] ConstructContent();

        private int IndexOfCurrentPage()
        {
            return currentPage == null ? -1 : Array.IndexOf(pages, currentPage);
        }

        /// <summary>
        /// Walks from start in steps of step (+1 forward, -1 backward) and returns the first page
        /// that is both available and participating. A start outside the array, such as -1 or
        /// Length, returns null at once.
        /// </summary>
        private WizardPage FindPage(int start, int step)
        {
            for (int i = start; i >= 0 && i < pages.Length; i += step)
            {
                if (pages[i].IsAvailable && pages[i].IsParticipating)
                {
                    return pages[i];
                }
            }
            return null;
        }
    }
}
