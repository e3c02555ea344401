/*
 * Keeps the pending-changes list shown to the user and handles navigation through it. Update
 * fetches the current changes from the status provider, builds a sorted list of new rows, and
 * merges it into the observable collection, so matching rows keep their instances and selection.
 * Each row in the collection is subscribed to, and a change of IsSelected recomputes the
 * IsParentSelected flags. GoToNext and GoToPrevious pick the file row after or before the
 * selection, wrapping around. They open that file unless it is deleted, the solution file or an
 * open project file. The remaining methods read the selection for the clipboard and callers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;
using PriveLix.Utils;
using PriveLix.VS.Interface;


namespace PriveLix.Core
{
    public class PendingChangesViewModel : ObservableObject, IPendingChangesViewModel
    {
        private readonly IVisualStudio visualStudio;
        private readonly IStatusProvider statusProvider;
        private readonly IOptionsAccessor optionsAccessor;
        private readonly IQuickDiffCommandExecutor quickDiffCommandExecutor;
        /// <summary>
        /// Passed unchanged to the model builder on each Update.
        /// </summary>
        private readonly WcRootSet wcRoots;
        /// <summary>
        /// Kept in CompareTo order. The single-pass merge in UpdateItems depends on that, and on
        /// the builder returning its rows in the same order.
        /// </summary>
        private readonly ObservableCollection<IPendingChangesItemViewModel> items;
        private int changeCount;
        private bool isGoToAvailable;
        private bool isShowUnversionedFilesEnabled;

        public IReadOnlyList<IPendingChangesItemViewModel> Items => this.items;

        public int ChangeCount
        {
            get => this.changeCount;
            private set => this.SetProperty(ref this.changeCount, value);
        }

        public bool IsGoToAvailable
        {
            get => this.isGoToAvailable;
            private set => this.SetProperty(ref this.isGoToAvailable, value);
        }

        public bool IsShowUnversionedFilesEnabled
        {
            get => this.isShowUnversionedFilesEnabled;
            set
            {
                // The option is saved and the list rebuilt only when SetProperty reports a new
                // value.
                if (this.SetProperty(ref this.isShowUnversionedFilesEnabled, value))
                {
                    optionsAccessor.SetShowUnversionedFilesInPendingChanges(value);
                    Update();
                }
            }
        }

        public PendingChangesViewModel(IVisualStudio visualStudio, IStatusProvider statusProvider, IOptionsAccessor optionsAccessor,
            IQuickDiffCommandExecutor quickDiffCommandExecutor, WcRootSet wcRoots)
        {
            this.visualStudio = visualStudio;
            this.statusProvider = statusProvider;
            this.optionsAccessor = optionsAccessor;
            this.quickDiffCommandExecutor = quickDiffCommandExecutor;
            this.wcRoots = wcRoots;

            this.items = new ObservableCollection<IPendingChangesItemViewModel>();
            this.changeCount = 0;
            this.isGoToAvailable = false;
            // Assigned to the field, not the property, so construction neither writes the option
            // back nor runs Update.
            this.isShowUnversionedFilesEnabled = optionsAccessor.GetShowUnversionedFilesInPendingChanges();
        }

        /// <summary>
        /// The counts are set after the merge, so handlers of their change events see the already
        /// updated collection.
        /// </summary>
        public void Update()
        {
            var pendingChanges = this.statusProvider.GetPendingChanges();
            var pendingChangesModel = PendingChangesModelBuilder.Create(pendingChanges, this.isShowUnversionedFilesEnabled, this.wcRoots);

            UpdateItems(pendingChangesModel.Items);
            this.ChangeCount = pendingChangesModel.ChangeCount;
            this.IsGoToAvailable = pendingChangesModel.HasFiles;
        }

        /// <summary>
        /// Merges two sorted lists in one pass. An old row that sorts before the current new row is
        /// absent from the new list, so it is removed; the index stays because the next row shifts
        /// into it. A new row that sorts first is inserted in front. Equal rows are updated in
        /// place, keeping the old instance and its selection. Example: old [A, C, D] and new [A, B,
        /// C] give update A, insert B, update C, then the tail loop removes D.
        /// </summary>
        private void UpdateItems(IReadOnlyList<IPendingChangesItemViewModel> newItems)
        {
            int itemsIndex = 0;
            int newItemsIndex = 0;

            while (itemsIndex < this.items.Count && newItemsIndex < newItems.Count)
            {
                var oldItem = this.items[itemsIndex];
                var newItem = newItems[newItemsIndex];

                var compareResult = oldItem.CompareTo(newItem);
                if (compareResult < 0)
                {
                    UpdateItemsRemove(itemsIndex);
                }
                else if (compareResult > 0)
                {
                    UpdateItemsInsert(itemsIndex, newItem);
                    // Moves past the inserted row, so the old row it pushed forward is compared
                    // again with the next new row.
                    itemsIndex++;
                    newItemsIndex++;
                }
                else
                {
                    UpdateItemsUpdate(itemsIndex, newItem);
                    itemsIndex++;
                    newItemsIndex++;
                }
            }

            // Old rows left over sort after every new row and are dropped.
            while (itemsIndex < this.items.Count)
            {
                UpdateItemsRemove(itemsIndex);
            }

            // New rows left over sort after every kept row and are appended at the end.
            while (newItemsIndex < newItems.Count)
            {
                UpdateItemsInsert(itemsIndex, newItems[newItemsIndex]);
                itemsIndex++;
                newItemsIndex++;
            }

            // Inserts and removals change which rows lie under a selected one, so the flags are
            // recomputed once after the merge.
            RecalculateParentSelection();
        }

        private void UpdateItemsRemove(int index)
        {
            this.items[index].PropertyChanged -= OnItemViewModelPropertyChanged;
            this.items.RemoveAt(index);
        }

        /// <summary>
        /// Each row in the collection carries one handler: insert subscribes and removal
        /// unsubscribes. A row passed to UpdateItemsUpdate only supplies values and is never
        /// subscribed.
        /// </summary>
        private void UpdateItemsInsert(int index, IPendingChangesItemViewModel item)
        {
            item.PropertyChanged += OnItemViewModelPropertyChanged;
            this.items.Insert(index, item);
        }

        private void UpdateItemsUpdate(int index, IPendingChangesItemViewModel newItem)
        {
            var oldItem = this.items[index];
            oldItem.Update(newItem);
        }

        /// <summary>
        /// Only IsSelected matters here. The IsParentSelected writes in RecalculateParentSelection
        /// also raise PropertyChanged but are filtered out, so the recalculation does not re-enter
        /// itself.
        /// </summary>
        private void OnItemViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.MatchProperty(nameof(IPendingChangesItemViewModel.IsSelected)))
                RecalculateParentSelection();
        }

        /// <summary>
        /// Needs descendants to appear after their ancestor in the list. parentNode is the latest
        /// row not covered by a selected ancestor: a following row under a selected parentNode is
        /// flagged, and any other row becomes the new parentNode. Example: C:\wc (unselected),
        /// C:\wc\sub (selected), C:\wc\sub\b.cs, C:\wc\a.txt gives false, false, true, false.
        /// </summary>
        private void RecalculateParentSelection()
        {
            if (this.items.Count == 0)
                return;

            var parentNode = this.items[0];
            // The first row has nothing above it.
            parentNode.IsParentSelected = false;

            for (int i = 1; i < this.items.Count; i++)
            {
                var node = this.items[i];
                if (parentNode.IsSelected && FileUtils.IsPathDescendant(parentNode.Path, node.Path, inclusive: false))
                {
                    node.IsParentSelected = true;
                }
                else
                {
                    node.IsParentSelected = false;
                    parentNode = node;
                }
            }
        }

        /// <summary>
        /// Selected paths are collected in list order for both forms. The text form joins them with
        /// line breaks and has no trailing one.
        /// </summary>
        public PendingChangesClipboardData GetClipboardData()
        {
            var paths = new StringCollection();
            var textBuilder = new StringBuilder();

            foreach (var item in this.items)
            {
                if (item.IsSelected)
                {
                    paths.Add(item.Path);

                    if (textBuilder.Length > 0)
                        textBuilder.AppendLine();
                    textBuilder.Append(item.Path);
                }
            }

            return new PendingChangesClipboardData(paths, textBuilder.ToString());
        }

        /// <summary>
        /// Walks back from the item to the nearest earlier row with a smaller IndentCount; the
        /// item's own index is checked first but cannot match. An item not in the list gives index
        /// -1, so the loop does not run and null is returned. A row with no shallower row before it
        /// also gets null.
        /// </summary>
        public IPendingChangesItemViewModel FindParentItem(IPendingChangesItemViewModel item)
        {
            var itemIndex = this.items.IndexOf(item);

            for (var i = itemIndex; i >= 0; i--)
            {
                if (this.items[i].IndentCount < item.IndentCount)
                {
                    return this.items[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a separate array in list order, so later changes to the collection do not alter
        /// it.
        /// </summary>
        public IReadOnlyList<IPendingChangesItemViewModel> GetSelectedItems()
        {
            var selection = new List<IPendingChangesItemViewModel>();
            for (var i = 0; i < this.items.Count; i++)
            {
                if (this.items[i].IsSelected)
                    selection.Add(this.items[i]);
            }

            return selection.ToArray();
        }

        public IPendingChangesItemViewModel GoToNext()
        {
            return GoTo(true);
        }

        public IPendingChangesItemViewModel GoToPrevious()
        {
            return GoTo(false);
        }

        /// <summary>
        /// For a deleted row, the solution file or an open project's file, it only reports in the
        /// status bar; solution and project files are checked only while a solution is open. Any
        /// other row is opened in the preview tab. The row is returned whether or not it was
        /// opened; null means there are no file rows.
        /// </summary>
        private IPendingChangesItemViewModel GoTo(bool moveForward)
        {
            var item = FindFile(moveForward);
            if (item == null)
                return null;

            if (item.Status == PendingChangesItemStatus.Deleted)
            {
                this.visualStudio.SetStatusText(PendingChangesIterationMessages.DeletionScheduledText(item.Path), highlight: true);
            }
            else if (this.visualStudio.IsSolutionOpen() && IsSolutionFile(item.Path, this.visualStudio))
            {
                this.visualStudio.SetStatusText(PendingChangesIterationMessages.EncounteredSolutionFileText(item.Path), highlight: true);
            }
            else if (this.visualStudio.IsSolutionOpen() && IsProjectFile(item.Path, this.visualStudio))
            {
                this.visualStudio.SetStatusText(PendingChangesIterationMessages.EncounteredProjectFileText(item.Path), highlight: true);
            }
            else
            {
                try
                {
                    var windowFrame = this.visualStudio.OpenDocumentInPreviewTab(item.Path);
                    // Moving backward only opens the file. The jump to the first change happens
                    // only when moving forward with the option set.
                    if (moveForward && windowFrame != null && this.optionsAccessor.ScrollToFirstChange())
                    {
                        var textView = GetTextViewForMarkerCommands(windowFrame);
                        if (textView != null)
                            this.quickDiffCommandExecutor.GoToFirstActualMarker(textView);
                    }

                    this.visualStudio.SetStatusText(item.Path);
                }
                catch
                {
                    // Clears the status text so it does not show the path of a file that failed to
                    // open, then rethrows.
                    this.visualStudio.SetStatusText(string.Empty);
                    throw;
                }
            }

            return item;
        }

        private IPendingChangesItemViewModel FindFile(bool moveForward)
        {
            if (moveForward)
                return FindNextFile();

            return FindPreviousFile();
        }

        /// <summary>
        /// Starts just after the last selected row and scans to the end, then scans from the top up
        /// to the start. The start wraps to 0 when that row is the final one or nothing is
        /// selected. Example: with 6 rows and rows 1 and 3 selected, the start is 4, so rows 4, 5,
        /// then 0 to 3 are scanned. If the only file row is the selected one, it is found again.
        /// </summary>
        private IPendingChangesItemViewModel FindNextFile()
        {
            if (this.items.Count == 0)
                return null;

            var selectedIndices = GetSelectedIndices();

            int startIndex;
            if (selectedIndices.Count == 0)
            {
                startIndex = 0;
            }
            else
            {
                startIndex = selectedIndices[selectedIndices.Count - 1];
                if (startIndex + 1 < this.items.Count)
                    startIndex++;
                else
                    startIndex = 0;
            }

            for (var i = startIndex; i < this.items.Count; i++)
            {
                var item = this.items[i];
                if (item.Type == PendingChangesItemType.File)
                {
                    return item;
                }
            }

            for (var i = 0; i < startIndex; i++)
            {
                var item = this.items[i];
                if (item.Type == PendingChangesItemType.File)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Mirrors FindNextFile. It starts just before the first selected row, wrapping to the last
        /// row, scans down to 0, then scans from the end down to just above the start.
        /// </summary>
        private IPendingChangesItemViewModel FindPreviousFile()
        {
            if (this.items.Count == 0)
                return null;

            var selectedIndices = GetSelectedIndices();

            int startIndex;
            if (selectedIndices.Count == 0)
            {
                startIndex = this.items.Count - 1;
            }
            else
            {
                startIndex = selectedIndices[0];
                if (startIndex - 1 >= 0)
                    startIndex--;
                else
                    startIndex = this.items.Count - 1;
            }

            for (var i = startIndex; i >= 0; i--)
            {
                var item = this.items[i];
                if (item.Type == PendingChangesItemType.File)
                {
                    return item;
                }
            }

            for (var i = this.items.Count - 1; i > startIndex; i--)
            {
                var item = this.items[i];
                if (item.Type == PendingChangesItemType.File)
                {
                    return item;
                }
            }

            return null;
        }

        private IReadOnlyList<int> GetSelectedIndices()
        {
            var selectedIndices = new List<int>();

            for (var i = 0; i < this.items.Count; i++)
            {
                var item = this.items[i];
                if (item.IsSelected)
                    selectedIndices.Add(i);
            }

            return selectedIndices;
        }

        /// <summary>
        /// Prefers the frame's last active view and falls back to its primary view; null from both
        /// skips the marker jump.
        /// </summary>
        private static ITextView GetTextViewForMarkerCommands(IWindowFrame windowFrame)
        {
            var view = windowFrame.GetLastActiveView();
            if (view != null)
                return view;

            return windowFrame.GetPrimaryView();
        }

        private static bool IsSolutionFile(string path, IVisualStudio visualStudio)
        {
            var solutionPath = visualStudio.GetSolutionFileName();
            return FileUtils.ArePathsEqual(path, solutionPath);
        }

        private static bool IsProjectFile(string filePath, IVisualStudio visualStudio)
        {
            var projects = visualStudio.GetOpenProjectsFileNames();

            foreach (var projectPath in projects)
            {
                if (FileUtils.ArePathsEqual(projectPath, filePath))
                    return true;
            }

            return false;
        }
    }
}
