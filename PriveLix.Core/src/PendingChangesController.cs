/*
 * Keeps the pending changes tool window in step with the status provider. Connect subscribes to
 * the window's go-to and copy events for a working-copy root. Disconnect unsubscribes and empties
 * the list. Every status change or option toggle rebuilds the model and repaints the window,
 * mapping the old selection and focus onto the new items by path so the user's place survives
 * refreshes. Go-to next and previous delegate to the iteration executor and show failures in a
 * message box. Copy puts the selected full paths on the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using PriveLix.Utils;
using IPendingChangesItem=PriveLix.VS.Interface.IPendingChangesItem;
using IVisualStudio=PriveLix.VS.Interface.IVisualStudio;
using IPendingChangesWindow = PriveLix.VS.Interface.IPendingChangesWindow;
using System.Collections.Specialized;

namespace PriveLix.Core
{
    public class PendingChangesController : IPendingChangesCommandExecutor, IPendingChangesController
    {
        private readonly IVisualStudio visualStudio;
        private readonly IPendingChangesWindow window;
        private readonly IStatusProvider statusProvider;
        private readonly IOptionsAccessor optionsAccessor;
        private readonly IQuickDiffCommandExecutor quickDiffCommandExecutor;
        /// <summary>
        /// Items currently shown in the window. Selection indices read from the window index into
        /// this list, so it is only replaced together with a window update.
        /// </summary>
        private PendingChangesModel model;
        private bool isShowUnversionedFilesEnabled;
        /// <summary>
        /// When false, UpdateWindow shows an empty list instead of querying pending changes.
        /// </summary>
        private bool connected;
        private string wcroot;

        public PendingChangesController(
            IVisualStudio visualStudio,
            IPendingChangesWindow window,
            IStatusProvider statusProvider,
            PendingChangesIconsProvider iconsProvider,
            IOptionsAccessor optionsAccessor,
            IQuickDiffCommandExecutor quickDiffCommandExecutor)
        {
            this.visualStudio = visualStudio;
            this.window = window;
            this.statusProvider = statusProvider;
            this.optionsAccessor = optionsAccessor;
            this.quickDiffCommandExecutor = quickDiffCommandExecutor;
            this.model = new PendingChangesModel(new List<IPendingChangesItem>());
            this.connected = false;
            this.wcroot = null;
            // Icons are set once here, before any items are pushed to the window.
            window.SetStatusImages(iconsProvider.GetStatusIcons());
            window.SetItemImages(iconsProvider.GetItemIcons());
            // The option is cached, so toggling only writes it back when the value actually
            // changes.
            isShowUnversionedFilesEnabled = optionsAccessor.GetShowUnversionedFilesInPendingChanges();
        }

        public void Connect(string wcroot)
        {
            this.wcroot = wcroot;
            window.PendingChangesGoToNextExec += GoToNextChangedFile;
            window.PendingChangesGoToPreviousExec += GoToPreviousChangedFile;
            window.PendingChangesGoToQueryStatus += OnPendingChangesGoToQueryStatus;
            window.PendingChangesCopy += new EventHandler(this.OnPendingChangesCopy);
            this.connected = true;
            // Fills the window at once instead of waiting for the first status change.
            UpdateWindow();
        }

        public void Disconnect()
        {
            this.connected = false;
            window.PendingChangesGoToNextExec -= GoToNextChangedFile;
            window.PendingChangesGoToPreviousExec -= GoToPreviousChangedFile;
            window.PendingChangesGoToQueryStatus -= OnPendingChangesGoToQueryStatus;
            // Removing a new delegate instance works because delegates compare equal by target and
            // method.
            window.PendingChangesCopy -= new EventHandler(this.OnPendingChangesCopy);
            wcroot = null;
            // Runs with connected already false, so the window is cleared.
            UpdateWindow();
        }

        public bool IsShowUnversionedFilesEnabled()
        {
            return isShowUnversionedFilesEnabled;
        }

        public void SetShowUnversionedFilesEnabled(bool enabled)
        {
            // A repeated value neither persists the option nor triggers a refresh.
            if (isShowUnversionedFilesEnabled != enabled)
            {
                isShowUnversionedFilesEnabled = enabled;
                optionsAccessor.SetShowUnversionedFilesInPendingChanges(enabled);
                UpdateWindow();
            }
        }

        public bool IsGoToAvailable
        {
            // Go-to commands are available only while the model holds files.
            get { return model.HasFiles; }
        }

        public void GoToNextChangedFile()
        {
            try
            {
                PendingChangesIterationExecutor.GoToNext(this.model, window, visualStudio, quickDiffCommandExecutor, optionsAccessor);
            }
            catch (Exception e)
            {
                // Failures from the iteration executor become a warning box owned by the main
                // window instead of propagating.
                var parentWnd = visualStudio.GetMainWindow();
                MessageBox.Show(parentWnd, e.Message, "PriveLix", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        public void GoToPreviousChangedFile()
        {
            try
            {
                PendingChangesIterationExecutor.GoToPrevious(this.model, window, visualStudio, quickDiffCommandExecutor, optionsAccessor);
            }
            catch (Exception e)
            {
                var parentWnd = visualStudio.GetMainWindow();
                MessageBox.Show(parentWnd, e.Message, "PriveLix", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Both arguments are ignored; any change triggers a full rebuild from the status provider.
        /// </summary>
        public void OnPathStatusChanged(string[] paths, bool fullrefresh)
        {
            UpdateWindow();
        }

        public IList<IPendingChangesItem> GetSelection()
        {
            var selectedItems = new List<IPendingChangesItem>();
            foreach (int i in window.GetSelectedIndices())
            {
                // Window indices are taken to refer to the current model, which UpdateWindow
                // pushes to the window each time it replaces it.
                selectedItems.Add(model.Items[i]);
            }
            return selectedItems.AsReadOnly();
        }

        private void UpdateWindow()
        {
            // Old items, selection and focus are captured before the model is replaced, because
            // the selection helper needs the old indices against the old list.
            IList<IPendingChangesItem> oldItems = model.Items;
            int[] oldSelection = window.GetSelectedIndices();
            int oldFocusIndex = window.GetFocusedIndex();
            IEnumerable<PathRawStatus> pendingChanges;
            if (connected)
            {
                pendingChanges = statusProvider.GetPendingChanges();
                model = PendingChangesModelBuilder.Create(wcroot, pendingChanges, isShowUnversionedFilesEnabled);
            }
            else
            {
                model = new PendingChangesModel(new List<IPendingChangesItem>());
            }
            // If the single selected file has disappeared, the selection moves to the nearest
            // earlier item that still exists.
            int[] newSelection = PendingChangesSelectionHelper.GetUpdatedSelection(model.Items, oldItems, oldSelection);
            int newFocusIndex = PendingChangesSelectionHelper.GetUpdatedFocus(model.Items, oldItems, oldFocusIndex);
            window.Update(model.Items, newSelection, newFocusIndex);
        }

        private bool OnPendingChangesGoToQueryStatus()
        {
            return IsGoToAvailable;
        }

        private void OnPendingChangesCopy(object sender, EventArgs e)
        {
            IEnumerable<IPendingChangesItem> items = GetSelection();
            StringCollection filenames = new StringCollection();
            StringBuilder text = new StringBuilder();
            foreach (IPendingChangesItem item in items)
            {
                filenames.Add(item.FullPath);
                // Paths are separated by line breaks, with none after the last one.
                if (text.Length > 0)
                {
                    text.AppendLine();
                }
                text.Append(item.FullPath);
            }
            // With nothing selected the clipboard is left untouched.
            if (filenames.Count == 0)
            {
                return;
            }
            DataObject dataObject = new DataObject();
            // The paths go on the clipboard both as a file drop list and as plain text.
            dataObject.SetFileDropList(filenames);
            dataObject.SetText(text.ToString());
            // Passing true keeps the data on the clipboard after the application exits.
            Clipboard.SetDataObject(dataObject, true);
        }
    }
}
