/*
 * Runs a modal commit dialog that shows a difference view between two text contents next to a log
 * message box, with a searchable dropdown of recent messages. The constructor gets editor services
 * from the component model and builds two temporary buffers registered in the running document
 * table. It joins those buffers into a difference buffer and viewer, binds the view model and
 * creates the recent-messages list box, which the search box's adorners show later. The view
 * model's SideBySideView property and the diff tab control keep each other in step through
 * UpdateDiffViewMode and the tab selection handler. Dispose closes the viewer and unlocks every
 * document cookie collected while the buffers were built.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Differencing;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Editor.OptionsExtensionMethods;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Workspace.VSIntegration.Contracts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using PriveLix.VS.Interface;
using PriveLix.Utils;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;

using ITextBuffer = Microsoft.VisualStudio.Text.ITextBuffer;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
namespace PriveLix.VS
{
    public partial class QuickCommitView : DialogWindow, IQuickCommitView, IDialogView, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Binding converter that flattens a recent message to a single line of at most 200
        /// characters. No back-conversion delegate is given.
        /// </summary>
        public static readonly IValueConverter RecentMessageConverter =
            new DelegateConverter(ConvertRecentMessageToSingleLine, null);

        public event PropertyChangedEventHandler PropertyChanged;

        private readonly IQuickCommitViewModel viewModel;
        private readonly IComponentModel componentModel;
        private readonly IEditorOptions parentViewOptions;
        private readonly ITextEditorFactoryService editorFactory;
        private readonly IEditorOptionsFactoryService optionsFactory;
        private readonly IVsEditorAdaptersFactoryService editorAdaptersFactory;
        private readonly IVsRunningDocumentTable rdt;
        private readonly IServiceProvider serviceProvider;
        private readonly ListBox ctlRecentMessagesListBox;
        /// <summary>
        /// Filtered view over viewModel.RecentMessages. Its filter reads the search box text, so
        /// the view has to be refreshed whenever that text changes.
        /// </summary>
        private readonly CollectionViewSource recentMessagesViewSource;
        private readonly IWpfDifferenceViewer diffView;
        private readonly ContentPresenter diffContentPresenter;
        /// <summary>
        /// Cookies of the temporary documents registered by CreateTextBuffer. Dispose unlocks each
        /// one and then clears the list.
        /// </summary>
        private readonly IList<uint> docCookies;
        /// <summary>
        /// Element that held keyboard focus before the search box took it, so that Escape on an
        /// empty search can hand focus back.
        /// </summary>
        private IInputElement focusBeforeSearchDropDown;
        private Brush diffBackgroundBrush;

        /// <summary>
        /// Exposes the inline diff view's background to bindings. The private setter raises
        /// PropertyChanged only when the brush reference actually changes.
        /// </summary>
        public Brush DiffBackgroundBrush
        {
            get
            {
                return diffBackgroundBrush;
            }
            private set
            {
                if (diffBackgroundBrush != value)
                {
                    diffBackgroundBrush = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public FrameworkElement DiffVisualElement
        {
            get
            {
                return diffContentPresenter;
            }
        }

        /// <summary>
        /// Factory that returns the view through its interface, since the constructor is private.
        /// </summary>
        public static IQuickCommitView Create(IQuickCommitViewModel viewModel, string documentPath,
            IVsTextView baseTextView, string leftContents, string rightContents,
            IComponentModel componentModel, IVsRunningDocumentTable runningDocumentTable,
            IServiceProvider serviceProvider)
        {
            return new QuickCommitView(viewModel, documentPath, baseTextView, leftContents, rightContents,
                componentModel, runningDocumentTable, serviceProvider);
        }

        private QuickCommitView(IQuickCommitViewModel viewModel, string documentPath,
            IVsTextView baseTextView, string leftContents, string rightContents,
            IComponentModel componentModel, IVsRunningDocumentTable runningDocumentTable,
            IServiceProvider serviceProvider)
        {
            this.viewModel = viewModel;
            this.componentModel = componentModel;
            this.editorFactory = componentModel.GetService<ITextEditorFactoryService>();
            this.optionsFactory = componentModel.GetService<IEditorOptionsFactoryService>();
            this.editorAdaptersFactory = componentModel.GetService<IVsEditorAdaptersFactoryService>();
            this.rdt = runningDocumentTable;
            this.serviceProvider = serviceProvider;
            this.docCookies = new List<uint>();

            var differenceViewerFactory = componentModel.GetService<IWpfDifferenceViewerFactoryService>();
            var differenceBufferFactory = componentModel.GetService<IDifferenceBufferFactoryService>();
            var classificationService = componentModel.GetService<Microsoft.VisualStudio.Text.Classification.IClassificationFormatMapService>();

            // The caller's text view supplies the content type, the language service and the
            // option parent that the diff buffers and views inherit.
            var wpfViewBase = editorAdaptersFactory.GetWpfTextView(baseTextView);
            this.parentViewOptions = wpfViewBase.Options;

            // Both sides are built from the same base buffer and path, so the left and right
            // buffers share a content type and a language service.
            var leftBuffer = CreateTextBuffer(leftContents, wpfViewBase.TextBuffer, documentPath);
            var rightBuffer = CreateTextBuffer(rightContents, wpfViewBase.TextBuffer, documentPath);
            var diffBuffer = differenceBufferFactory.CreateDifferenceBuffer(
                leftBuffer, rightBuffer, new StringDifferenceOptions(), true, true, true);
            // Whitespace changes are not ignored, so edits that only touch whitespace still appear
            // as differences.
            diffBuffer.Options.SetOptionValue
                (DifferenceBufferOptions.IgnoreWhiteSpaceBehaviorId, IgnoreWhiteSpaceBehavior.None);

            var diffViewOptions = optionsFactory.CreateOptions();
            // The viewer opens scrolled to the first difference.
            diffViewOptions.SetOptionValue(
                DifferenceViewerOptions.ScrollToFirstDiffId, true);

            // CreateTextViewCallback builds each text view that the viewer needs.
            this.diffView = differenceViewerFactory.CreateDifferenceView(
                diffBuffer, CreateTextViewCallback, diffViewOptions);
            // The handler is subscribed before the current background is read, so
            // DiffBackgroundBrush reflects the inline view both now and after each later change.
            this.diffView.InlineView.BackgroundBrushChanged += OnDiffBackgroundBrushChanged;
            this.DiffBackgroundBrush = this.diffView.InlineView.Background;

            this.diffContentPresenter = new ContentPresenter();
            this.diffContentPresenter.Content = this.diffView.VisualElement;
            // The DisabledAdorner can only be added once the presenter is loaded and has an
            // adorner layer.
            this.diffContentPresenter.Loaded += DiffContentPresenter_Loaded;

            // DataContext is set before InitializeComponent so that XAML bindings resolve against
            // the view model as soon as they are created.
            this.DataContext = viewModel;

            InitializeComponent();

            // This call uses controls created by InitializeComponent (the tab control, the tabs
            // and the label), so it must come after it.
            UpdateDiffViewMode();

            var classificationFormatMap = classificationService.GetClassificationFormatMap("text");
            var textFormattingRunProperties = classificationFormatMap.DefaultTextProperties;
            // The log box takes the editor's default text font size, scaled by the global zoom
            // percentage. For example, size 12 at zoom 150 gives 18.
            if (!textFormattingRunProperties.FontRenderingEmSizeEmpty)
            {
                var zoomLevel = optionsFactory.GlobalOptions.ZoomLevel();
                ctlLogMessage.FontSize = textFormattingRunProperties.FontRenderingEmSize * (zoomLevel / 100.0);
            }
            if (!textFormattingRunProperties.TypefaceEmpty)
            {
                ctlLogMessage.FontFamily = textFormattingRunProperties.Typeface.FontFamily;
            }

            // The list box is created here and not placed in the window's layout.
            // RecentMessagesSearchBox_Loaded hands it to a DropdownAdorner, which shows it under
            // the search box.
            this.recentMessagesViewSource = new CollectionViewSource();
            this.recentMessagesViewSource.Source = viewModel.RecentMessages;
            this.recentMessagesViewSource.Filter += FilterRecentMessages;

            this.ctlRecentMessagesListBox = new ListBox();
            this.ctlRecentMessagesListBox.Style = (Style)this.FindResource("RecentMessagesListBoxStyle");
            // The width is fixed at 560 by making MinWidth and MaxWidth equal.
            this.ctlRecentMessagesListBox.Margin = new Thickness(0, 0, 0, 120);
            this.ctlRecentMessagesListBox.MinWidth = 560;
            this.ctlRecentMessagesListBox.MaxWidth = ctlRecentMessagesListBox.MinWidth;
            this.ctlRecentMessagesListBox.ItemsSource = this.recentMessagesViewSource.View;

            // MaxHeight is bound one-way to the main grid's ActualHeight, so the dropdown never
            // grows taller than the grid.
            var recentMessagesSearchBoxHeight = new Binding();
            recentMessagesSearchBoxHeight.Source = ctlMainGrid;
            recentMessagesSearchBoxHeight.Path = new PropertyPath(ActualHeightProperty);
            recentMessagesSearchBoxHeight.Mode = BindingMode.OneWay;
            this.ctlRecentMessagesListBox.SetBinding(MaxHeightProperty, recentMessagesSearchBoxHeight);

            // This is subscribed last because its handler calls UpdateDiffViewMode, which needs
            // diffView and the XAML controls to exist.
            viewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        /// <summary>
        /// Creates an editor buffer holding contents, with baseBuffer's content type and language
        /// service, and registers it in the running document table under a synthetic temp path. The
        /// registration cookie is kept so that Dispose can unlock it.
        /// </summary>
        private ITextBuffer CreateTextBuffer(
            string contents, ITextBuffer baseBuffer, string basePath)
        {
            var textBufferFactory = componentModel.GetService<ITextBufferFactoryService>();

            var contentType = baseBuffer.ContentType;
            // This is necessary to protect from the case when contentType is "projection".
            // In that case you cannot simply reuse this content type, you have to create a new one.
            if (contentType.IsOfType("projection"))
            {
                contentType = textBufferFactory.TextContentType;
            }

            var vsTextBuffer = editorAdaptersFactory.CreateVsTextBufferAdapter(
                serviceProvider, contentType);
            // The content length is passed explicitly, and a failing HRESULT throws.
            ErrorHandler.ThrowOnFailure(vsTextBuffer.InitializeContent(contents, contents.Length));

            var baseVsTextBuffer = editorAdaptersFactory.GetBufferAdapter(baseBuffer);
            // The language service is copied only when the base buffer has an adapter, reports an
            // ID successfully, and that ID differs from textEditorServiceId. Otherwise the new
            // buffer keeps its default service.
            if (baseVsTextBuffer != null)
            {
                var textEditorServiceId = new Guid("8239bec4-ee87-11d0-8c98-00c04fc2ab22");
                Guid languageServiceId;
                if (ErrorHandler.Succeeded(baseVsTextBuffer.GetLanguageServiceID(out languageServiceId))
                    && languageServiceId != textEditorServiceId)
                {
                    vsTextBuffer.SetLanguageServiceID(ref languageServiceId);
                }
            }

            // This is a workaround to specify the extension of the uri created below.
            // The file name is synthetic and has no semantic.
            var tempDirectory = Path.GetTempPath();
            // The fresh GUID prefix keeps the left and right buffers for the same path from
            // sharing a name. For example, base path C:\src\a.cs yields <temp>\<guid>a.cs.
            var tempFile = Path.Combine(tempDirectory, Guid.NewGuid().ToString() + Path.GetFileName(basePath));

            // GetIUnknownForObject returns a reference that this code owns, so the finally block
            // releases it even when registration throws.
            var ppunk = Marshal.GetIUnknownForObject(vsTextBuffer);
            try
            {
                const uint flags = 0x00019079;
                uint docCookie;
                ErrorHandler.ThrowOnFailure(rdt.RegisterAndLockDocument(
                    flags, tempFile, null, VSConstants.VSITEMID_NIL, ppunk, out docCookie));
                // The cookie is recorded only after registration succeeds, so Dispose unlocks only
                // documents that were actually registered.
                this.docCookies.Add(docCookie);
            }
            finally
            {
                Marshal.Release(ppunk);
            }

            // Returns the editor-side buffer behind the adapter, which is the form the difference
            // buffer takes.
            var textBuffer = editorAdaptersFactory.GetDocumentBuffer(vsTextBuffer);
            return textBuffer;
        }

        /// <summary>
        /// Closes the viewer only while it is still open, then unlocks each recorded document.
        /// Clearing the list keeps a repeated Dispose from unlocking the same cookies twice.
        /// </summary>
        public void Dispose()
        {
            if (diffView != null && !diffView.IsClosed)
            {
                diffView.Close();
            }
            foreach (var cookie in this.docCookies)
            {
                rdt.UnlockDocument((uint)_VSRDTFLAGS.RDT_ReadLock, cookie);
            }
            this.docCookies.Clear();
        }

        void IDialogView.ShowModal()
        {
            ShowModal();
        }

        /// <summary>
        /// Collapses each run of whitespace, including newlines and tabs, into one space and stops
        /// once 200 characters are collected. For example, "Fix bug\n\n  in parser" becomes "Fix
        /// bug in parser". A leading or trailing run still leaves one space.
        /// </summary>
        private static object ConvertRecentMessageToSingleLine(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            const int MaxMessagePrefixLength = 200;
            var message = (string)value;
            var result = new StringBuilder(Math.Min(MaxMessagePrefixLength, message.Length));
            var isSpaceLast = false;
            foreach (var c in message)
            {
                if (Char.IsWhiteSpace(c))
                {
                    if (!isSpaceLast)
                    {
                        isSpaceLast = true;
                        result.Append(' ');
                    }
                }
                else
                {
                    isSpaceLast = false;
                    result.Append(c);
                }
                // The length is checked after each append, so the result never exceeds 200
                // characters.
                if (result.Length >= MaxMessagePrefixLength)
                    break;
            }
            return result.ToString();
        }

        /// <summary>
        /// Applies the themed dialog style and restores the saved size and maximized state before
        /// the window appears. A failure while reading the placement is only logged, and the window
        /// keeps its default size.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            this.Style = (Style)this.FindResource(ThemedDialogResources.ThemedDialogStyleKey);

            try
            {
                var windowPlacement = viewModel.GetWindowPlacement();
                this.Width = windowPlacement.Width;
                this.Height = windowPlacement.Height;
                if (windowPlacement.IsMaximized)
                {
                    WindowState = WindowState.Maximized;
                }
            }
            catch (Exception exception)
            {
                Log.ReportException(exception);
            }

            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// Once the search box has an adorner layer, this adds a watermark, the search glyph and
        /// the dropdown holding the recent-messages list.
        /// </summary>
        private void RecentMessagesSearchBox_Loaded(object sender, RoutedEventArgs e)
        {
            var layer = AdornerLayer.GetAdornerLayer(this.ctlRecentMessagesSearchBox);

            layer.Add(new TextBoxWatermarkAdorner(this.ctlRecentMessagesSearchBox, "Recent Messages (Alt+R)",
                SearchControlColors.UnfocusedWatermarkTextBrushKey,
                SearchControlColors.MouseOverWatermarkTextBrushKey,
                SearchControlColors.DisabledTextBrushKey,
                false));

            layer.Add(new SearchGlyphAdorner(this.ctlRecentMessagesSearchBox, "SearchGlyphGeometry",
                SearchControlColors.SearchGlyphBrushKey,
                SearchControlColors.DisabledTextBrushKey));

            layer.Add(new DropdownAdorner(this.ctlRecentMessagesSearchBox, ctlRecentMessagesListBox));
        }

        private void DiffContentPresenter_Loaded(object sender, RoutedEventArgs e)
        {
            var layer = AdornerLayer.GetAdornerLayer(diffContentPresenter);
            layer.Add(new DisabledAdorner(this.diffContentPresenter));
        }

        /// <summary>
        /// While a commit is running, a close request cancels the commit and keeps the window open.
        /// Otherwise the window size is saved: the live size in the normal state, or RestoreBounds
        /// flagged as maximized in any other state.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (this.viewModel.CommitInProgress)
            {
                viewModel.CancelCommit();
                e.Cancel = true;
                return;
            }

            if (this.WindowState == WindowState.Normal)
            {
                viewModel.SetWindowPlacement(new WindowPlacement(this.Width, this.Height, false));
            }
            else
            {
                viewModel.SetWindowPlacement(new WindowPlacement(this.RestoreBounds.Width, this.RestoreBounds.Height, true));
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the DiffBackgroundBrush setter
        /// reports its own name.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged.Invoke(this, propertyName);
        }

        /// <summary>
        /// Builds each text view the difference viewer asks for. Options the viewer defined locally
        /// are copied into a new set whose parent is the caller's view options, so anything not set
        /// here falls back to the caller's editor settings.
        /// </summary>
        private void CreateTextViewCallback(
            IDifferenceTextViewModel textViewModel,
            ITextViewRoleSet roles,
            IEditorOptions options,
            out FrameworkElement visualElement,
            out IWpfTextViewHost textViewHost)
        {
            var viewOptions = optionsFactory.CreateOptions();
            foreach (var properties in options.SupportedOptions)
            {
                if (options.IsOptionDefined(properties.Name, true))
                    viewOptions.SetOptionValue(properties.Name, options.GetOptionValue(properties.Name));
            }
            viewOptions.Parent = parentViewOptions;

            // Most margins, the scroll bars and the zoom controls are turned off inside the
            // dialog. Line numbers, the selection margin and the diff overview margin stay on.
            viewOptions.SetOptionValue(DefaultTextViewHostOptions.ZoomControlId, false);
            viewOptions.SetOptionValue(DefaultTextViewHostOptions.EnableFileHealthIndicatorOptionId, false);
            viewOptions.SetOptionValue(DefaultTextViewHostOptions.LineNumberMarginId, true);
            viewOptions.SetOptionValue(DefaultTextViewHostOptions.SelectionMarginId, true);
            viewOptions.SetOptionValue(DefaultTextViewHostOptions.ChangeTrackingId, false);
            viewOptions.SetOptionValue(DefaultTextViewHostOptions.GlyphMarginId, false);
            viewOptions.SetOptionValue(DefaultTextViewHostOptions.OutliningMarginId, false);
            viewOptions.SetOptionValue(DefaultTextViewHostOptions.SuggestionMarginId, false);
            viewOptions.SetOptionValue(DefaultTextViewHostOptions.VerticalScrollBarId, false);
            viewOptions.SetOptionValue(DefaultTextViewHostOptions.ShowEnhancedScrollBarOptionId, false);
            viewOptions.SetOptionValue(DefaultTextViewHostOptions.EditingStateMarginOptionId, false);
            viewOptions.SetOptionValue(DefaultWpfViewOptions.EnableMouseWheelZoomId, false);
            // Zoom is set to 90 percent of the caller's view, so 100 becomes 90. Mouse-wheel zoom
            // is disabled, so the level stays there.
            viewOptions.SetOptionValue(DefaultWpfViewOptions.ZoomLevelId, parentViewOptions.ZoomLevel() * 0.9);
            viewOptions.SetOptionValue(DifferenceViewerOptions.ShowDiffOverviewMarginId, true);

            var viewRoles = editorFactory.CreateTextViewRoleSet(
                "DialogHostedTextEditor",
                PredefinedTextViewRoles.Document,
                PredefinedTextViewRoles.Interactive,
                PredefinedTextViewRoles.Zoomable);
            // The dialog's own roles are merged with the roles the viewer requested.
            viewRoles = viewRoles.UnionWith(roles);

            var textView = editorFactory.CreateTextView(textViewModel, viewRoles, viewOptions);
            textViewHost = editorFactory.CreateTextViewHost(textView, false);
            visualElement = textViewHost.HostControl;
        }

        private void OnDiffBackgroundBrushChanged(object sender, BackgroundBrushChangedEventArgs e)
        {
            this.DiffBackgroundBrush = e.NewBackgroundBrush;
        }

        /// <summary>
        /// The commit command is available exactly when the commit button is enabled.
        /// </summary>
        private void CanCommit(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = btnCommit.IsEnabled;
        }

        /// <summary>
        /// Awaits the view model's commit and closes the dialog on success. A cancellation is
        /// swallowed silently; any other failure is shown in an error box and the dialog stays
        /// open.
        /// </summary>
        private async void Commit(object sender, RoutedEventArgs e)
        {
            try
            {
                await this.viewModel.CommitAsync();
                this.Close();
            }
            catch (Exception exception)
            {
                if (!exception.IsCanceledError())
                {
                    var message = PriveLix.Core.ExceptionMessageRetriever.GetMessage(exception);
                    MessageBox.Show(this, message, "PriveLix",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Errors from ShowLog are shown to the user instead of escaping the event handler.
        /// </summary>
        private void ShowLog(object sender, RoutedEventArgs e)
        {
            try
            {
                this.viewModel.ShowLog();
            }
            catch (Exception ex)
            {
                var message = PriveLix.Core.ExceptionMessageRetriever.GetMessage(ex);
                MessageBox.Show(this, message, "PriveLix",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Focusing the search box is enough to open the list, because the DropdownAdorner shows it
        /// whenever focus is within the box.
        /// </summary>
        private void ShowRecentMessages(object sender, RoutedEventArgs e)
        {
            this.ctlRecentMessagesSearchBox.Focus();
        }

        /// <summary>
        /// Keeps messages that contain the search text anywhere, ignoring case under the current
        /// culture. An empty search text matches every message.
        /// </summary>
        private void FilterRecentMessages(object sender, FilterEventArgs e)
        {
            var message = (string)e.Item;
            e.Accepted = message.IndexOf(this.ctlRecentMessagesSearchBox.Text,
                StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Replaces the current selection in the log box with message, or inserts it at the caret
        /// when nothing is selected. It then moves the caret to the end of the inserted text and
        /// scrolls that line into view. For example, a caret at 5 and a 10-character message leave
        /// the caret at 15.
        /// </summary>
        private void InsertLogMessage(string message, bool focus)
        {
            ctlLogMessage.SelectedText = message;
            ctlLogMessage.SelectionStart += message.Length;
            ctlLogMessage.SelectionLength = 0;
            var line = ctlLogMessage.GetLineIndexFromCharacterIndex(ctlLogMessage.SelectionStart);
            ctlLogMessage.ScrollToLine(line);
            if (focus)
            {
                ctlLogMessage.Focus();
            }
        }

        /// <summary>
        /// On gaining focus, this selects and shows the first match so that Enter works right away.
        /// On losing focus, it clears the search text, which refreshes the filter so the next
        /// opening shows the full list.
        /// </summary>
        private void RecentMessagesSearchBox_IsKeyboardFocusWithinChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            var isKeyboardFocusWithin = (bool)e.NewValue;
            if (isKeyboardFocusWithin)
            {
                if (!this.ctlRecentMessagesListBox.Items.IsEmpty)
                {
                    this.ctlRecentMessagesListBox.SelectedIndex = 0;
                    this.ctlRecentMessagesListBox.ScrollIntoView(this.ctlRecentMessagesListBox.SelectedItem);
                }
            }
            else
            {
                this.ctlRecentMessagesSearchBox.Text = String.Empty;
            }
        }

        private void RecentMessagesSearchBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Only a non-null previous focus is stored, so the last real origin is kept.
            if (e.OldFocus != null)
            {
                this.focusBeforeSearchDropDown = e.OldFocus;
            }
        }

        private void RecentMessagesSearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The filter depends on the search text, so the view is refreshed here. The first
            // match is then reselected so that keyboard navigation restarts from the top.
            this.recentMessagesViewSource.View.Refresh();

            if (!this.ctlRecentMessagesListBox.Items.IsEmpty)
            {
                this.ctlRecentMessagesListBox.SelectedIndex = 0;
                this.ctlRecentMessagesListBox.ScrollIntoView(this.ctlRecentMessagesListBox.SelectedItem);
            }
        }

        private void RecentMessagesSearchBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Every key is marked handled by default, so navigation keys drive the list instead of
            // the search box. Left, Right and all other keys are handed back so typing and caret
            // movement still work. PageUp and PageDown stay handled but do nothing.
            e.Handled = true;
            switch (e.Key)
            {
                case Key.Enter:
                    {
                        // Enter with no selected item, for example when nothing matches, does
                        // nothing.
                        if (this.ctlRecentMessagesListBox.SelectedItem != null)
                        {
                            InsertLogMessage((string)ctlRecentMessagesListBox.SelectedItem, true);
                        }
                        break;
                    }
                case Key.Escape:
                    {
                        // The first Escape clears a non-empty search. A second Escape returns
                        // focus to where it came from, which hides the dropdown.
                        if (this.ctlRecentMessagesSearchBox.Text != String.Empty)
                        {
                            this.ctlRecentMessagesSearchBox.Text = String.Empty;
                        }
                        else if (this.focusBeforeSearchDropDown != null)
                        {
                            this.focusBeforeSearchDropDown.Focus();
                        }
                        break;
                    }
                case Key.Down:
                    {
                        // The selection moves only when one exists and the move stays in range, so
                        // Down on the last item does nothing. Up on the first item is handled the
                        // same way.
                        if ((this.ctlRecentMessagesListBox.SelectedItem != null) &&
                            (this.ctlRecentMessagesListBox.SelectedIndex + 1) < this.ctlRecentMessagesListBox.Items.Count)
                        {
                            this.ctlRecentMessagesListBox.SelectedIndex += 1;
                            this.ctlRecentMessagesListBox.ScrollIntoView(this.ctlRecentMessagesListBox.SelectedItem);
                        }
                        break;
                    }
                case Key.Up:
                    {
                        if ((this.ctlRecentMessagesListBox.SelectedItem != null) &&
                            (this.ctlRecentMessagesListBox.SelectedIndex) > 0)
                        {
                            this.ctlRecentMessagesListBox.SelectedIndex -= 1;
                            this.ctlRecentMessagesListBox.ScrollIntoView(this.ctlRecentMessagesListBox.SelectedItem);
                        }

                        break;
                    }
                case Key.Home:
                    {
                        // Home and End jump to the first and last match and do nothing on an empty
                        // list.
                        if (this.ctlRecentMessagesListBox.Items.Count > 0)
                        {
                            this.ctlRecentMessagesListBox.SelectedIndex = 0;
                            this.ctlRecentMessagesListBox.ScrollIntoView(this.ctlRecentMessagesListBox.SelectedItem);
                        }
                        break;
                    }
                case Key.End:
                    {
                        if (this.ctlRecentMessagesListBox.Items.Count > 0)
                        {
                            this.ctlRecentMessagesListBox.SelectedIndex = this.ctlRecentMessagesListBox.Items.Count - 1;
                            this.ctlRecentMessagesListBox.ScrollIntoView(this.ctlRecentMessagesListBox.SelectedItem);
                        }
                        break;
                    }
                case Key.Left:
                    e.Handled = false;
                    break;
                case Key.Right:
                    e.Handled = false;
                    break;
                case Key.PageUp:
                    break;
                case Key.PageDown:
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        private void RecentMessagesListBoxItem_MouseUp(object sender, MouseEventArgs e)
        {
            // Clicking an item inserts the message it is bound to and moves focus to the log box.
            var item = (ListBoxItem)sender;
            InsertLogMessage((string)item.DataContext, true);
        }

        /// <summary>
        /// Updates the <see cref="TextBox"/>'s undo history w/o changing the current
        ///content of text box. <seealso href="https://learn.microsoft.com/en-us/dotnet/desktop/wpf/controls/textbox-overview"/>
        /// </summary>
        /// <param name="textBox">target text box</param>
        /// <param name="history">undo history</param>
        static void SetUndoHistory(TextBox textBox, IReadOnlyList<string> history)
        {
            // Pushes the history into the box's undo stack by setting each message as Text in
            // turn, starting from the last entry. The first Undo therefore brings back history[0],
            // the next history[1], and so on. An empty history leaves the box untouched.
            if (history.Count > 0)
            {
                var textProperty = System.Windows.Controls.TextBox.TextProperty;
                var textBinding = BindingOperations.GetBinding(textBox, textProperty);
                var currentText = textBox.Text;

                // Disable the text property binding use cause it prohibits changing the text property
                BindingOperations.ClearBinding(textBox, textProperty);

                // Disable the undo feature during the setup. Otherwise the history is reversed
                textBox.IsUndoEnabled = false;

                // Example with history [a, b, c]: c is set while undo is off, b and a are recorded
                // as steps, and restoring the current text records a final step. Undo then walks
                // back through a, b, then c.
                for (int i = history.Count - 1; i >= 0; --i)
                {
                    var message = history[i];
                    textBox.Text = message;
                    textBox.SelectionStart = message.Length;
                    textBox.SelectionLength = 0;

                    // Enable the undo feature to collect the history
                    textBox.IsUndoEnabled = true;
                }

                // Restores the current text, and the text binding
                textBox.Text = currentText;
                BindingOperations.SetBinding(textBox, textProperty, textBinding);
            }
        }

        private void LogMessage_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                SetUndoHistory(this.ctlLogMessage, this.viewModel.RecentMessages);
                // The hint is shown only when there is undo history to step through.
                this.ctlLogMessageHint.Visibility = this.viewModel.RecentMessages.Count > 0
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                var language = this.viewModel.LogSpellCheckLanguage;
                // The box's Language comes from LogSpellCheckLanguage, or from the current
                // culture's name when that is null. Any failure in this handler is only logged.
                language = language ?? System.Globalization.CultureInfo.CurrentCulture.Name;
                // The Language setter expects predefined language (e.g. en-US) hence
                // we cannot use a culture directly
                this.ctlLogMessage.Language = System.Windows.Markup.XmlLanguage.GetLanguage(language);
            }
            catch (Exception exception)
            {
                PriveLix.Utils.Log.ReportException(exception);
            }
        }


        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only SideBySideView changes matter here; they bring the diff viewer and the tab
            // selection back in step.
            if (e.MatchProperty("SideBySideView"))
            {
                UpdateDiffViewMode();
            }
        }


        /// <summary>
        /// Switches the viewer mode and leaves only the shown view or views focusable. When the tab
        /// control already has focus, focus moves into the newly shown view, and the access label
        /// is pointed at it. Selecting the matching tab re-enters
        /// DiffViewerTabControl_SelectionChanged, which writes the same SideBySideView value back.
        /// </summary>
        private void UpdateDiffViewMode()
        {
            if (viewModel.SideBySideView)
            {
                this.diffView.ViewMode = DifferenceViewMode.SideBySide;
                this.diffView.LeftView.VisualElement.Focusable = true;
                this.diffView.RightView.VisualElement.Focusable = true;

                // Focus is moved before the other view is made unfocusable.
                if (this.ctlDiffViewerTabControl.IsKeyboardFocusWithin)
                {
                    this.diffView.LeftView.VisualElement.Focus();
                }

                this.diffView.InlineView.VisualElement.Focusable = false;
                this.ctlDiffViewerLabel.Target = this.diffView.LeftView.VisualElement;
                this.ctlDiffViewerTabControl.SelectedItem = this.ctlTabItemSideBySide;
            }
            else
            {
                this.diffView.ViewMode = DifferenceViewMode.Inline;
                this.diffView.InlineView.VisualElement.Focusable = true;

                if (this.ctlDiffViewerTabControl.IsKeyboardFocusWithin)
                {
                    this.diffView.InlineView.VisualElement.Focus();
                }

                this.diffView.LeftView.VisualElement.Focusable = false;
                this.diffView.RightView.VisualElement.Focusable = false;

                this.ctlDiffViewerLabel.Target = this.diffView.InlineView.VisualElement;
                this.ctlDiffViewerTabControl.SelectedItem = this.ctlTabItemInline;
            }
        }

        private void DiffViewerTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any tab other than the side-by-side tab means inline mode.
            if (this.ctlDiffViewerTabControl.SelectedItem == this.ctlTabItemSideBySide)
            {
                this.viewModel.SideBySideView = true;
            }
            else
            {
                this.viewModel.SideBySideView = false;
            }
        }

        private void CanToggleDiffViewMode(object sender, CanExecuteRoutedEventArgs e)
        {
            // Switching the diff mode is disabled while a commit is running.
            e.CanExecute = !viewModel.CommitInProgress;
        }

        private void ToggleDiffViewMode(object sender, RoutedEventArgs e)
        {
            viewModel.SideBySideView = !viewModel.SideBySideView;
        }

        private void LogMessage_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every edit re-validates the message and hides the hint.
            Validate();

            this.ctlLogMessageHint.Visibility = Visibility.Collapsed;
        }

        private void Validate()
        {
            // A validation error sits on the main grid while the message is shorter than
            // LogMinSize and is cleared otherwise. For example, with LogMinSize 10, a 9-character
            // message shows the error and a 10-character message clears it.
            if (this.ctlLogMessage.Text.Length < viewModel.LogMinSize)
            {
                var error = String.Format("Log message should be at least {0} characters long", viewModel.LogMinSize);
                Validation.SetError(this.ctlMainGrid, error);
            }
            else
            {
                Validation.SetError(this.ctlMainGrid, null);
            }
        }
    }
}
