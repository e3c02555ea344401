/*
 * Hosts the pending-changes list (ctlItems) over a view model that is also its DataContext, and
 * turns list activity into plain events for a host to subscribe to. Navigation and go-to-parent
 * ask the view model for a target item, then select it and scroll it into view. Selecting runs the
 * selection handler, which updates each item's IsSelected flag and raises SelectionChanged. Copy
 * asks the view model for paths and text and puts both on the clipboard. Navigation and action
 * failures appear in a modal message box, while context menu, selection and copy failures are only
 * logged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;

using PriveLix.VS.Interface;
using PriveLix.Utils;
using PriveLix.Core;
using ExceptionMessageRetriever = PriveLix.Core.ExceptionMessageRetriever;
using Microsoft.VisualStudio.Imaging;

using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
namespace PriveLix.VS
{
    public partial class PendingChangesView : UserControl
    {
        /// <summary>
        /// Source of navigation targets, selected items, parent lookup and clipboard data.
        /// </summary>
        private readonly IPendingChangesViewModel viewModel;

        public PendingChangesView(IPendingChangesViewModel viewModel)
        {
            this.viewModel = viewModel;
            // Set before InitializeComponent so bindings declared in XAML see the view model as
            // soon as the elements are created.
            this.DataContext = viewModel;

            InitializeComponent();
        }

        /// <summary>
        /// These events are null while nobody subscribes, which is why every raise below checks for
        /// null first.
        /// </summary>
        public event Action PrimaryAction;
        public event Action SecondaryAction;
        public event Action SelectionChanged;
        /// <summary>
        /// The point is in the coordinate space of the element that raised ContextMenuOpening, or
        /// (0, 0) when no better anchor is found.
        /// </summary>
        public event Action<Point> ShowContextMenu;

        #region Public interface
        /// <summary>
        /// A null result means there is nothing to move to, so the current selection stays as it
        /// is; setting SelectedItem also runs ListView_SelectionChanged.
        /// </summary>
        public void GoToNext()
        {
            try
            {
                IPendingChangesItemViewModel item = viewModel.GoToNext();
                if (item != null)
                {
                    ctlItems.SelectedItem = item;
                    ctlItems.ScrollIntoView(item);
                }
            }
            catch (Exception e)
            {
                string message = ExceptionMessageRetriever.GetMessage(e);
                EnhancedMessageBoxView alert = new EnhancedMessageBoxView(message, KnownMonikers.StatusWarning);
                alert.ShowModal();
            }
        }

        /// <summary>
        /// Mirror of GoToNext; both report failures with a warning icon, unlike the action
        /// handlers, which use an error icon.
        /// </summary>
        public void GoToPrevious()
        {
            try
            {
                IPendingChangesItemViewModel item = viewModel.GoToPrevious();
                if (item != null)
                {
                    ctlItems.SelectedItem = item;
                    ctlItems.ScrollIntoView(item);
                }
            }
            catch (Exception e)
            {
                string message = ExceptionMessageRetriever.GetMessage(e);
                EnhancedMessageBoxView alert = new EnhancedMessageBoxView(message, KnownMonikers.StatusWarning);
                alert.ShowModal();
            }
        }
        #endregion

        private void UserControl_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            try
            {
                // e.CursorLeft and e.CursorTop strangely become -1 when ListView is a part of a TabControl.
                Point menuPosition = new Point(e.CursorLeft, e.CursorTop);

                // Both coordinates negative is handled as "no usable cursor": the menu is anchored
                // to the first selected item instead, and with nothing selected no menu is
                // requested at all.
                if (menuPosition.X < 0 && menuPosition.Y < 0)
                {
                    if (ctlItems.SelectedItems.Count == 0)
                        return;

                    // ContainerFromItem returns null when no container has been generated for the
                    // item, which falls through to the (0, 0) position.
                    DependencyObject depObj = ctlItems.ItemContainerGenerator.ContainerFromItem(ctlItems.SelectedItems[0]);
                    if (depObj != null)
                    {
                        FrameworkElement control = (FrameworkElement)depObj;
                        FrameworkElement listView = (FrameworkElement)sender;
                        
                        menuPosition = control.TranslatePoint(new Point(0, 0), listView);

                        Rect visibleListViewRect = new Rect(0, 0, listView.ActualWidth, listView.ActualHeight);

                        // Example: an item whose top-left is (0, 40) and whose height is 20,
                        // inside a 300x200 list, gives (10, 50); an item scrolled outside that
                        // rectangle falls back to (0, 0).
                        if (visibleListViewRect.Contains(menuPosition))
                        {
                            menuPosition.X += 10;
                            menuPosition.Y += control.ActualHeight / 2;
                        }
                        else
                        {
                            menuPosition = new Point(0, 0);
                        }
                    }
                    else
                    {
                        menuPosition = new Point(0, 0);
                    }
                }
                else
                {
                    // Here the cursor point is treated as relative to OriginalSource and converted
                    // into the sender's space, so both branches yield sender-relative coordinates.
                    UIElement container = (UIElement)e.OriginalSource;
                    UIElement target = (UIElement)sender;
                    menuPosition = container.TranslatePoint(menuPosition, target);
                }

                // Without a subscriber the menu request is silently dropped.
                if (ShowContextMenu != null)
                {
                    ShowContextMenu.Invoke(menuPosition);
                }
            }
            catch (Exception ex)
            {
                Log.ReportException(ex);
            }
        }

        /// <summary>
        /// Keeps each item's IsSelected flag in step with the list's selection; these casts run
        /// outside the try, so a non-item entry throws to the caller.
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (IPendingChangesItemViewModel item in e.AddedItems)
            {
                item.IsSelected = true;
            }
            foreach (IPendingChangesItemViewModel item in e.RemovedItems)
            {
                item.IsSelected = false;
            }

            // Flags are updated first so subscribers to SelectionChanged already see the new
            // selection state.
            try
            {
                if (SelectionChanged != null)
                    SelectionChanged();
            }
            catch (Exception ex)
            {
                Log.ReportException(ex);
            }
        }

        private void ListView_Copy(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                PendingChangesClipboardData clipboardData = viewModel.GetClipboardData();
                // When the view model reports nothing to copy, the clipboard is left untouched.
                if (!clipboardData.IsEmpty)
                {
                    // One DataObject can carry both a file drop list and text, so targets pick
                    // whichever format they accept.
                    DataObject clipboardObject = new DataObject();
                    if (clipboardData.Paths.Count > 0)
                    {
                        clipboardObject.SetFileDropList(clipboardData.Paths);
                    }
                    if (clipboardData.Text.Length > 0)
                    {
                        clipboardObject.SetText(clipboardData.Text);
                    }

                    // Passing true keeps the data on the clipboard after the application exits.
                    Clipboard.SetDataObject(clipboardObject, true);
                }
            }
            catch (Exception ex)
            {
                Log.ReportException(ex);
            }
        }

        private void ListView_PrimaryAction(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (PrimaryAction != null)
                    PrimaryAction();
            }
            catch (Exception ex)
            {
                // Action failures are shown to the user rather than logged, with an error icon.
                string message = ExceptionMessageRetriever.GetMessage(ex);
                EnhancedMessageBoxView alert = new EnhancedMessageBoxView(message, KnownMonikers.StatusError);
                alert.ShowModal();
            }
        }

        private void ListView_SecondaryAction(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (SecondaryAction != null)
                    SecondaryAction();
            }
            catch (Exception ex)
            {
                string message = ExceptionMessageRetriever.GetMessage(ex);
                EnhancedMessageBoxView alert = new EnhancedMessageBoxView(message, KnownMonikers.StatusError);
                alert.ShowModal();
            }
        }

        private void ListView_GoToParent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Only the first selected item is used when several are selected.
                IReadOnlyList<IPendingChangesItemViewModel> selectedItems = viewModel.GetSelectedItems();
                if (selectedItems.Count > 0)
                {
                    IPendingChangesItemViewModel parentItem = viewModel.FindParentItem(selectedItems[0]);
                    if (parentItem != null)
                    {
                        // Assigning SelectedItem replaces the whole selection with the parent.
                        ctlItems.SelectedItem = parentItem;
                        // Scrolling comes before ContainerFromItem so the parent is more likely to
                        // have a generated container; if it still has none, focus is simply not
                        // moved.
                        ctlItems.ScrollIntoView(ctlItems.SelectedItem);

                        ListViewItem item = (ListViewItem)ctlItems.ItemContainerGenerator.ContainerFromItem(ctlItems.SelectedItem);
                        // Moving keyboard focus to the parent lets further keyboard navigation
                        // continue from there.
                        if (item != null)
                            item.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                string message = ExceptionMessageRetriever.GetMessage(ex);
                EnhancedMessageBoxView alert = new EnhancedMessageBoxView(message, KnownMonikers.StatusError);
                alert.ShowModal();
            }
        }
    }
}
