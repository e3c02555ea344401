/*
 * Defines the wizard page base type, a container that focuses new pages, and the result page.
 * WizardPage exposes dependency properties that describe each page's role in navigation, and it
 * takes the wizard view model as its DataContext. Its OnNext runs control validation and then page
 * validation, turning any failure into false. The container moves keyboard focus into each page it
 * receives. The result page lists the summary, copies it to the clipboard, and starts the next
 * action by setting RunNextAction, which the wizard window watches.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PriveLix.Utils;

namespace PriveLix.VS
{
    internal class WizardPage : UserControl
    {
        /// <summary>
        /// Title has no default, so it is null until set. Indent defaults to 0.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(String), typeof(WizardPage));

        public static readonly DependencyProperty IndentProperty =
            DependencyProperty.Register("Indent", typeof(Int32), typeof(WizardPage));

        /// <summary>
        /// Defaults: the cancel text is "Cancel", and a page starts available and participating,
        /// but is neither an action page nor a result page.
        /// </summary>
        public static readonly DependencyProperty CancelButtonTextProperty =
            DependencyProperty.Register("CancelButtonText", typeof(String), typeof(WizardPage),
                new PropertyMetadata("Cancel"));

        public static readonly DependencyProperty IsAvailableProperty =
            DependencyProperty.Register("IsAvailable",
                typeof(Boolean), typeof(WizardPage), new PropertyMetadata(true));

        public static readonly DependencyProperty IsParticipatingProperty =
            DependencyProperty.Register("IsParticipating",
                typeof(Boolean), typeof(WizardPage), new PropertyMetadata(true));

        public static readonly DependencyProperty IsActionPageProperty =
            DependencyProperty.Register("IsActionPage",
                typeof(Boolean), typeof(WizardPage), new PropertyMetadata(false));

        public static readonly DependencyProperty IsResultPageProperty =
            DependencyProperty.Register("IsResultPage",
                typeof(Boolean), typeof(WizardPage), new PropertyMetadata(false));

        public WizardPage(WizardViewModel viewModel)
        {
            DataContext = viewModel;
        }

        /// <summary>
        /// Null when the page is not yet in a window. ErrorUtils.ReportException then receives no
        /// owner.
        /// </summary>
        protected Window ParentWindow => Window.GetWindow(this);

        public String Title
        {
            get => (String)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public Int32 Indent
        {
            get => (Int32)GetValue(IndentProperty);
            set => SetValue(IndentProperty, value);
        }

        public String CancelButtonText
        {
            get => (String)GetValue(CancelButtonTextProperty);
            set => SetValue(CancelButtonTextProperty, value);
        }

        public Boolean IsAvailable
        {
            get => (Boolean)GetValue(IsAvailableProperty);
            set => SetValue(IsAvailableProperty, value);
        }

        public Boolean IsParticipating
        {
            get => (Boolean)GetValue(IsParticipatingProperty);
            set => SetValue(IsParticipatingProperty, value);
        }

        public Boolean IsActionPage
        {
            get => (Boolean)GetValue(IsActionPageProperty);
            set => SetValue(IsActionPageProperty, value);
        }

        public Boolean IsResultPage
        {
            get => (Boolean)GetValue(IsResultPageProperty);
            set => SetValue(IsResultPageProperty, value);
        }

        public virtual void OnSetActive()
        {
        }

        public virtual Boolean OnNext()
        {
            try
            {
                // Control-level errors are checked before page-level Validate, so a field's
                // displayed error is reported before any cross-field rule.
                ValidateControls();
                Validate();
                return true;
            }
            catch (Exception exception)
            {
                // A cancellation returns false without a message box, so the page stays put.
                if (exception.IsCanceledError())
                {
                    // Report cancel.
                    return false;
                }

                // Other failures are shown to the user and also return false, so Next never
                // advances past a page that threw.
                ErrorUtils.ReportException(ParentWindow, exception);
                return false;
            }
        }

        protected virtual void Validate()
        {
        }

        private void ValidateControls()
        {
            // Throws error if any control validation error is displayed.
            foreach (var child in LogicalTreeHelperX.GetChildrenOfType<DependencyObject>(this, true))
            {
                ValidationUtils.CheckError(child);
            }
        }
    }

    internal sealed class WizardPageContainer : ContentControl
    {
        protected override void OnContentChanged(Object oldContent, Object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            // Focus content on new content loaded
            Dispatcher.InvokeAsync(FocusContent, System.Windows.Threading.DispatcherPriority.Render);
        }

        private void FocusContent()
        {
            // Moves keyboard focus forward from the container, which brings focus into the newly
            // shown page.
            MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
    }

    internal sealed partial class WizardResultPage
    {
        private readonly WizardViewModel viewModel;

        public WizardResultPage(WizardViewModel viewModel)
            : base(viewModel)
        {
            this.viewModel = viewModel;
            InitializeComponent();
        }

        public override void OnSetActive()
        {
            // The summary is reloaded on each activation, so it reflects the applied result.
            ctlSummary.ItemsSource = viewModel.GetSummary();
        }

        private void OnCopyCommandExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var text = new System.Text.StringBuilder();
                foreach (var item in ctlSummary.Items)
                {
                    // Each summary item becomes one line of text through its ToString, in list
                    // order.
                    text.AppendLine(item.ToString());
                }

                Clipboard.SetText(text.ToString());
            }
            catch (Exception exception)
            {
                ErrorUtils.ReportException(ParentWindow, exception);
            }
        }

        private void OnNextActionLinkClicked(Object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting this flag is what closes the wizard: Wizard watches RunNextAction and
                // calls Close when it becomes true.
                viewModel.RunNextAction = true;
            }
            catch (Exception exception)
            {
                ErrorUtils.ReportException(ParentWindow, exception);
            }
        }
    }
}
