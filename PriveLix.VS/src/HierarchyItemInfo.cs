/*
 * Tracks every descendant of one hierarchy item and reports the documents behind them. The
 * constructor records the existing subtree, then subscribes to the manager's item-added event and
 * to the root's property changes. Each tracked descendant gets its own property-changed handler.
 * New items under the root or under a tracked item join the set, and disposed descendants leave
 * it. When the root is disposed, or Dispose is called, every handler is detached.
 * ChildDocumentNamesChanged tells listeners to call GetChildDocumentNames again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.Utils;
using PriveLix.VS.Interface;


namespace PriveLix.VS
{
    internal class HierarchyItemInfo : IHierarchyItemInfo, IDisposable
    {
        public event EventHandler ChildDocumentNamesChanged;

        private readonly IVsHierarchyItemManager hierarchyItemManager;
        private readonly IVsHierarchyItem item;
        private readonly HashSet<IVsHierarchyItem> childItems;
        /// <summary>
        /// True while handlers are attached; it makes DisonnectAll do its detach work only once.
        /// </summary>
        private bool connected;

        private HierarchyItemInfo(IVsHierarchyItemManager hierarchyItemManager, IVsHierarchyItem item)
        {
            this.hierarchyItemManager = hierarchyItemManager;
            this.item = item;
            this.childItems = new HashSet<IVsHierarchyItem>();

            // Descendants at every depth that already exist are recorded here; later ones arrive
            // through OnHierarchyItemManagerItemAdded.
            ConnectItemChildItems(this.item);

            this.hierarchyItemManager.OnItemAdded += OnHierarchyItemManagerItemAdded;
            this.item.PropertyChanged += OnItemPropertyChanged;
            connected = true;
        }

        public static HierarchyItemInfo Create(IVsHierarchyItemManager hierarchyItemManager, IVsHierarchy hierarchy, uint itemId)
        {
            var item = hierarchyItemManager.GetHierarchyItem(hierarchy, itemId);
            if (item is not null)
            {
                return new HierarchyItemInfo(hierarchyItemManager, item);
            }
            // Null when the manager has no item for this hierarchy and itemId; in that case no
            // subscriptions are made.
            return null;
        }

        private void OnHierarchyItemManagerItemAdded(object sender, HierarchyItemEventArgs e)
        {
            try
            {
                var item = e.Item;
                if (item is null)
                    return;

                var parent = item.Parent;
                // Checking only the direct parent is enough because tracked items have their
                // subtrees tracked too. For example, a file added under a tracked folder matches
                // through childItems.Contains.
                if ((parent == this.item) || this.childItems.Contains(parent))
                {
                    ConnectChildItem(item);
                    ConnectItemChildItems(item);
                }

                // This event is raised for every added item, including items outside this subtree.
                if (this.ChildDocumentNamesChanged is not null)
                    this.ChildDocumentNamesChanged(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Log.ReportException(ex);
            }
        }

        private void OnChildItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                var item = (IVsHierarchyItem)sender;

                if (e.MatchProperty("IsDisposed"))
                {
                    // Only the disposed item is removed. Its own descendants stay in childItems
                    // until their own IsDisposed notifications arrive.
                    if (item.IsDisposed)
                    {
                        item.PropertyChanged -= OnChildItemPropertyChanged;
                        this.childItems.Remove(item);
                        if (this.ChildDocumentNamesChanged is not null)
                            this.ChildDocumentNamesChanged(this, EventArgs.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.ReportException(ex);
            }
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.MatchProperty("IsDisposed"))
                {
                    if (this.item.IsDisposed)
                    {
                        // Everything is detached and childItems is emptied, so
                        // GetChildDocumentNames then returns an empty array.
                        DisonnectAll();
                        if (this.ChildDocumentNamesChanged is not null)
                            this.ChildDocumentNamesChanged(this, EventArgs.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.ReportException(ex);
            }
        }

        private void ConnectChildItem(IVsHierarchyItem childItem)
        {
            // HashSet.Add returns false for an item already tracked, so each item gets the handler
            // at most once.
            if (this.childItems.Add(childItem))
                childItem.PropertyChanged += OnChildItemPropertyChanged;
        }

        private void ConnectItemChildItems(IVsHierarchyItem item)
        {
            // Recurses through Children so that descendants at every depth are tracked, not only
            // direct children.
            foreach (var childItem in item.Children)
            {
                ConnectChildItem(childItem);
                ConnectItemChildItems(childItem);
            }
        }

        private void DisonnectAll()
        {
            if (connected)
            {
                this.hierarchyItemManager.OnItemAdded -= OnHierarchyItemManagerItemAdded;
                this.item.PropertyChanged -= OnItemPropertyChanged;

                foreach (var childItem in this.childItems)
                {
                    childItem.PropertyChanged -= OnChildItemPropertyChanged;
                }
                this.childItems.Clear();
                connected = false;
            }
        }

        private static string GetItemDocument(IVsHierarchyItem item)
        {
            // Items whose hierarchy does not implement IVsProject have no document name and are
            // skipped.
            var hierarchy = (IVsProject)(item.HierarchyIdentity.Hierarchy as IVsProject);
            if (hierarchy is null)
                return null;

            int hr = hierarchy.GetMkDocument((uint)item.HierarchyIdentity.ItemID, out string documentName);
            // A failing HRESULT or an empty name yields null, and GetChildDocumentNames leaves
            // that item out.
            if ((hr != VSConstants.S_OK) || string.IsNullOrEmpty(documentName))
                return null;

            return documentName;
        }

        #region IHierarchyItemInfo Members

        public string[] GetChildDocumentNames()
        {
            var documentNames = new List<string>();
            foreach (var childItem in this.childItems)
            {
                string documentName = GetItemDocument(childItem);
                if (documentName is not null)
                    documentNames.Add(documentName);
            }

            return documentNames.ToArray();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Dispose uses the same guarded detach, so calling it twice, or after the root was
            // disposed, does nothing more.
            DisonnectAll();
        }

        #endregion
    }
}
