/*
 * Intercepts the IDE main window's data source so the main menu bar's item list can be rewritten.
 * Reading MainMenu returns a wrapper whose Model property gives a MainMenuModel, and that model's
 * Items property gives a MainMenuItemsCollection. The collection copies the inner bar's items and
 * wraps the Extensions entry in an ExtensionsMenuModel. While TopLevelMenuEnabled is true, it also
 * puts the add-in's submenu, found inside Extensions, just before that entry, and the Extensions
 * wrapper's own item collection leaves the submenu out. Both collections rebuild their lists when
 * the flag changes or their inner collection changes, then send OnInvalidateAllItems to their
 * subscribers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

using Microsoft.Internal.VisualStudio.PlatformUI;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using PriveLix.Utils;

namespace PriveLix.VS
{
    /// <summary>
    /// Only the MainMenu property gets a thunk here; TopLevelMenuEnabled is the single switch that
    /// both item collections watch through PropertyChanged.
    /// </summary>
    class MainWindowDataSource : ThunkedUIDataSource, INotifyPropertyChanged
    {
        readonly IVsGuidTable vsGuidTable;
        /// <summary>
        /// Starts false, so until a caller sets it the Extensions submenu stays where the inner
        /// menus put it.
        /// </summary>
        bool topLevelMenuEnabled;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool TopLevelMenuEnabled
        {
            get => topLevelMenuEnabled;
            set
            {
                // Raising the event only on a real change keeps writes of an equal value from
                // making every subscribed collection rebuild.
                if (topLevelMenuEnabled != value)
                {
                    topLevelMenuEnabled = value;
                    PropertyChangedEventHandlerExtensions.Invoke(PropertyChanged, this, nameof(TopLevelMenuEnabled));
                }
            }
        }

        public MainWindowDataSource(IVsGuidTable vsGuidTable, IVsUIDataSource inner) : base(inner)
        {
            this.vsGuidTable = vsGuidTable;
            this.topLevelMenuEnabled = false;

            // GetMainMenu receives the inner MainMenu value, and the wrapper it returns is handed
            // out in its place.
            AddPropertyThunk<IVsUIDataSource>("MainMenu", GetMainMenu);
        }

        #region Helpers

        /// <summary>
        /// Command identity of the Extensions menu as a command set GUID plus a command id;
        /// ResolveModelId turns it into the ModelId form that menu items report.
        /// </summary>
        private static readonly VSCommandId ExtensionsMenuId = new VSCommandId()
        {
            CommandSet = VsMenus.guidSHLMainMenu,
            CommandId = 145u
        };

        /// <summary>
        /// Identity of the add-in's own submenu, resolved the same way; it is searched for inside
        /// the Extensions menu's items.
        /// </summary>
        private static readonly VSCommandId PriveLixMenuId = new VSCommandId()
        {
            CommandSet = Guids.CommandSet_guid,
            CommandId = 256u
        };

        /// <summary>
        /// Reads a named property as an IVsUIObject and unboxes its data. A failed HRESULT becomes
        /// an exception, and data of another type makes the cast throw InvalidCastException.
        /// </summary>
        static T GetValue<T>(IVsUIDataSource item, string prop)
        {
            ErrorHandler.ThrowOnFailure(item.GetValue(prop, out IVsUIObject obj));
            ErrorHandler.ThrowOnFailure(obj.get_Data(out object value));
            return (T)value;
        }

        static __VSCOMMANDTYPES GetUIType(IVsUIDataSource item)
        {
            return (__VSCOMMANDTYPES) GetValue<uint>(item, "UIType");
        }

        static System.UInt64 GetModelId(IVsUIDataSource item)
        {
            return GetValue<UInt64>(item, "ModelId");
        }

        /// <summary>
        /// Puts the table's numeric id for the command set in the upper 32 bits and the command id
        /// in the lower 32. For example, a set id of 7 and command 256 give (7 &lt;&lt; 32) | 256 =
        /// 0x0000000700000100, which is the value compared with each item's ModelId.
        /// </summary>
        static UInt64 ResolveModelId(IVsGuidTable vsGuidTable, VSCommandId commandId)
        {
            var cmdSetId = vsGuidTable.GetIDFromGuid(ref commandId.CommandSet);
            return (((ulong)cmdSetId << 32) | commandId.CommandId);
        }

        #endregion

        #region Main Menu

        /// <summary>
        /// Wraps the inner main menu so that only its Model property is replaced.
        /// </summary>
        IVsUIDataSource GetMainMenu(IVsUIDataSource inner)
        {
            ThunkedUIDataSource mainMenu = new ThunkedUIDataSource(inner);
            mainMenu.AddPropertyThunk<IVsUIDataSource>("Model", GetMainMenuModel);
            return mainMenu;
        }

        IVsUIDataSource GetMainMenuModel(IVsUIDataSource inner)
        {
            return new MainMenuModel(this, vsGuidTable, inner);
        }

        /// <summary>
        /// Model of the menu bar; its Items property returns the rewritten collection, and it hears
        /// from that collection when the Extensions model's Items property changes.
        /// </summary>
        class MainMenuModel : ThunkedUIDataSource, IMainMenuEventListener
        {
            readonly MainWindowDataSource dataSource;
            readonly IVsGuidTable vsGuidTable;

            public MainMenuModel(
                MainWindowDataSource dataSource,
                IVsGuidTable vsGuidTable,
                IVsUIDataSource inner) : base(inner)
            {
                this.dataSource = dataSource;
                this.vsGuidTable = vsGuidTable;

                AddPropertyThunk<IVsUICollection>("Items", GetItems);
            }

            IVsUICollection GetItems(IVsUICollection inner)
            {
                return new MainMenuItemsCollection(dataSource, this, vsGuidTable, inner);
            }

            /// <summary>
            /// Called when the Extensions model's Items property changes; this model then reports
            /// its own Items property as changed.
            /// </summary>
            void IMainMenuEventListener.OnExtensionsItemsPropertyChanged()
            {
                NotifyPropertyChanged("Items");
            }
        }

        /// <summary>
        /// Presents the menu bar's items from its own list rather than the inner collection. Count
        /// and item reads come from that list, while verbs and Close go to the inner collection.
        /// Subscribers here are told of changes only through OnInvalidateAllItems, never through
        /// per-item events.
        /// </summary>
        class MainMenuItemsCollection : IVsUICollection, IVsUISimpleDataSource, IVsUIDispatch, IExtensionsMenuEventListener
        {
            readonly MainWindowDataSource dataSource;
            readonly IMainMenuEventListener eventListener;
            readonly IVsGuidTable vsGuidTable;

            readonly IVsUICollection inner;
            readonly IList<IVsUIDataSource> items;
            readonly VsUICookieTable<IVsUICollectionChangeEvents> subscribers;

            /// <summary>
            /// Kept across rebuilds, so the same wrapper and its hookups are reused while the inner
            /// Extensions item is the same COM object.
            /// </summary>
            ExtensionsMenuModel extensionsMenuModel;
            IDisposable eventSubscription;

            public MainMenuItemsCollection(
                MainWindowDataSource dataSource,
                IMainMenuEventListener eventListener,
                IVsGuidTable vsGuidTable,
                IVsUICollection inner)
            {
                // If subscribing or the first build throws, Disconnect removes the flag handler
                // that is already attached, and then the exception goes on.
                try
                {
                    this.dataSource = dataSource;
                    this.eventListener = eventListener;
                    this.vsGuidTable = vsGuidTable;
                    this.inner = inner;
                    this.items = new List<IVsUIDataSource>();
                    this.subscribers = new VsUICookieTable<IVsUICollectionChangeEvents>();
                    this.extensionsMenuModel = null;

                    this.dataSource.PropertyChanged += OnDataSourcePropertyChanged;

                    // Changes in the inner bar arrive through EventSink, and each one leads to a
                    // full rebuild.
                    eventSubscription = inner.SubscribeCollectionChangeEvents(new EventSink(this));

                    InvalidateItems();
                }
                catch
                {
                    Disconnect();
                    throw;
                }
            }

            public int Invoke(string verb, object pvaIn, out object pvaOut)
            {
                return inner.Invoke(verb, pvaIn, out pvaOut);
            }

            public int EnumVerbs(out IVsUIEnumDataSourceVerbs ppEnum)
            {
                return inner.EnumVerbs(out ppEnum);
            }

            public int Close()
            {
                Disconnect();
                return inner.Close();
            }

            public int get_Count(out uint pnCount)
            {
                // List.Count is never negative, so the unchecked cast keeps its value.
                pnCount = unchecked((uint)items.Count);
                return VSConstants.S_OK;
            }

            public int GetItem(uint nItem, out IVsUIDataSource pVsUIDataSource)
            {
                // Comparing as ulong makes the bound check hold for any uint index; an index at or
                // past the end gives E_INVALIDARG and a null item.
                if (nItem >= (ulong)items.Count)
                {
                    pVsUIDataSource = null;
                    return VSConstants.E_INVALIDARG;
                }

                pVsUIDataSource = items[unchecked((int)nItem)];
                return VSConstants.S_OK;
            }

            public int AdviseCollectionChangeEvents(IVsUICollectionChangeEvents pAdvise, out uint pCookie)
            {
                // The cookie from the table is what UnadviseCollectionChangeEvents later takes to
                // remove this subscriber.
                pCookie = subscribers.Insert(pAdvise);
                return VSConstants.S_OK;
            }

            public int UnadviseCollectionChangeEvents(uint cookie)
            {
                subscribers.Remove(cookie);
                return VSConstants.S_OK;
            }

            #region Internals

            void OnDataSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Only the top-level flag matters here; changes to other property names are
                // ignored.
                if (e.MatchProperty(nameof(MainWindowDataSource.TopLevelMenuEnabled)))
                {
                    InvalidateItems();
                }
            }

            void OnInnerDisconnect()
            {
                Disconnect();
            }

            void OnInnerItemsChanged()
            {
                InvalidateItems();
            }

            void IExtensionsMenuEventListener.OnItemsPropertyChanged()
            {
                eventListener.OnExtensionsItemsPropertyChanged();
            }

            /// <summary>
            /// A change in the Extensions item list can add or remove the add-in's submenu, so the
            /// bar list is rebuilt to place the submenu or drop it.
            /// </summary>
            void IExtensionsMenuEventListener.OnItemsCollectionChanged()
            {
                InvalidateItems();
            }

            /// <summary>
            /// Forwards the inner collection's events to its owner. Every add, remove, replace or
            /// invalidate leads to the same full rebuild, and an exception is logged and returned
            /// as E_FAIL instead of crossing the COM boundary.
            /// </summary>
            class EventSink : IVsUICollectionChangeEvents, IVsUIEventSink
            {
                readonly MainMenuItemsCollection owner;

                public EventSink(MainMenuItemsCollection owner)
                {
                    this.owner = owner;
                }

                int IVsUICollectionChangeEvents.Disconnect(IVsUISimpleDataSource pSource) => ((IVsUIEventSink)this).Disconnect(pSource);

                int IVsUIEventSink.Disconnect(IVsUISimpleDataSource pSource)
                {
                    try
                    {
                        owner.OnInnerDisconnect();
                        return 0;
                    }
                    catch (Exception ex)
                    {
                        Log.ReportException(ex);
                        return VSConstants.E_FAIL;
                    }
                }

                int IVsUICollectionChangeEvents.OnAfterItemAdded(IVsUICollection pCollection, uint nItem)
                {
                    return HandleItemsChanged();
                }

                int IVsUICollectionChangeEvents.OnAfterItemRemoved(IVsUICollection pCollection, IVsUIDataSource pRemovedItem, uint nItem)
                {
                    return HandleItemsChanged();
                }

                int IVsUICollectionChangeEvents.OnAfterItemReplaced(IVsUICollection pCollection, IVsUIDataSource pNewItem, IVsUIDataSource pOldItem, uint nItem)
                {
                    return HandleItemsChanged();
                }

                int IVsUICollectionChangeEvents.OnInvalidateAllItems(IVsUICollection pCollection)
                {
                    return HandleItemsChanged();
                }

                private int HandleItemsChanged()
                {
                    try
                    {
                        owner.OnInnerItemsChanged();
                        return 0;
                    }
                    catch (Exception ex)
                    {
                        Log.ReportException(ex);
                        return VSConstants.E_FAIL;
                    }
                }
            }

            #endregion

            #region Impl

            /// <summary>
            /// Detaches from the flag and from the inner collection, empties the list, and tells
            /// each subscriber that this source is gone before clearing the table. The null checks
            /// cover fields that a failed constructor may not have set, and on a repeated call
            /// eventSubscription is already null.
            /// </summary>
            void Disconnect()
            {
                if (dataSource != null)
                {
                    dataSource.PropertyChanged -= OnDataSourcePropertyChanged;
                }

                if (items != null)
                {
                    items.Clear();
                }

                extensionsMenuModel = null;

                if (eventSubscription != null)
                {
                    eventSubscription.Dispose();
                    eventSubscription = null;
                }

                subscribers.ForEach((_, subscriber) =>
                {
                    subscriber.Disconnect(this);
                });
                subscribers.Clear();
            }

            /// <summary>
            /// Rebuilds items from scratch. Inner items are copied in order, except that a menu
            /// whose ModelId matches the Extensions menu is replaced by an ExtensionsMenuModel.
            /// When the flag is true and the submenu is found, the submenu goes just before that
            /// model. For example, inner [A, B, Extensions, C] with the flag on gives [A, B,
            /// submenu, Extensions wrapper, C]. Subscribers then get OnInvalidateAllItems whether
            /// or not anything changed.
            /// </summary>
            void InvalidateItems()
            {
                var extensionsMenuId = ResolveModelId(vsGuidTable, ExtensionsMenuId);

                items.Clear();

                ErrorHandler.ThrowOnFailure(inner.get_Count(out uint count));
                for (uint i = 0; i < count; ++i)
                {
                    ErrorHandler.ThrowOnFailure(inner.GetItem(i, out IVsUIDataSource item));

                    if (GetUIType(item) == __VSCOMMANDTYPES.cCommandTypeMenu &&
                        GetModelId(item) == extensionsMenuId)
                    {
                        // A new wrapper is made only when none exists yet or the inner item is a
                        // different COM object; otherwise the existing one is kept.
                        if (extensionsMenuModel == null || !ComUtilities.IsSameComObject(item, extensionsMenuModel.Inner))
                        {
                            extensionsMenuModel = new ExtensionsMenuModel(dataSource, this, vsGuidTable, item);
                        }
                        if (dataSource.TopLevelMenuEnabled)
                        {
                            // The submenu is looked up among the unwrapped Extensions items. A
                            // null result means it is absent, and then nothing is added before the
                            // Extensions entry.
                            var priveLixItem = extensionsMenuModel.GetPriveLixMenuItem();
                            if (priveLixItem != null)
                                items.Add(priveLixItem);
                        }
                        items.Add(extensionsMenuModel);
                    }
                    else
                    {
                        items.Add(item);
                    }
                }

                subscribers.ForEach((_, subscriber) =>
                {
                    subscriber.OnInvalidateAllItems(this);
                });
            }

            #endregion
        }

        /// <summary>
        /// Implemented by MainMenuModel, so that the bar collection can pass up changes to the
        /// Extensions model's Items property.
        /// </summary>
        interface IMainMenuEventListener
        {
            void OnExtensionsItemsPropertyChanged();
        }

        #endregion

        #region Extensions Menu

        /// <summary>
        /// Wraps the Extensions menu item so that its Items property returns a filtered collection;
        /// it also lets the bar collection find the add-in's submenu among the unfiltered inner
        /// items.
        /// </summary>
        class ExtensionsMenuModel : ThunkedUIDataSource
        {
            readonly MainWindowDataSource dataSource;
            readonly IExtensionsMenuEventListener eventListener;
            readonly IVsGuidTable vsGuidTable;

            public ExtensionsMenuModel(
                MainWindowDataSource dataSource,
                IExtensionsMenuEventListener eventListener,
                IVsGuidTable vsGuidTable,
                IVsUIDataSource inner) : base(inner)
            {
                try
                {
                    this.dataSource = dataSource;
                    this.eventListener = eventListener;
                    this.vsGuidTable = vsGuidTable;

                    AddPropertyThunk<IVsUICollection>("Items", GetItems);

                    // UpdateItems is invoked on the inner menu here and again whenever Items
                    // changes. A failed HRESULT throws, and the catch runs Disconnect before
                    // rethrowing.
                    ErrorHandler.ThrowOnFailure(Inner.Invoke("UpdateItems", null, out object pvaOut));
                }
                catch
                {
                    Disconnect();
                    throw;
                }
            }

            /// <summary>
            /// Returns the first menu among the inner, unfiltered Items whose ModelId matches
            /// PriveLixMenuId, or null if there is none. Reading from Inner matters, because this
            /// model's own Items hides that submenu while the flag is on.
            /// </summary>
            public IVsUIDataSource GetPriveLixMenuItem()
            {
                var priveLixMenuId = ResolveModelId(vsGuidTable, PriveLixMenuId);

                var items = GetValue<IVsUICollection>(Inner, "Items");
                ErrorHandler.ThrowOnFailure(items.get_Count(out uint count));
                for (uint i = 0; i < count; ++i)
                {
                    ErrorHandler.ThrowOnFailure(items.GetItem(i, out IVsUIDataSource item));

                    if (GetUIType(item) == __VSCOMMANDTYPES.cCommandTypeMenu &&
                        GetModelId(item) == priveLixMenuId)
                    {
                        return item;
                    }
                }
                return null;
            }

            IVsUICollection GetItems(IVsUICollection inner)
            {
                return new ExtensionsMenuItemsCollection(dataSource, eventListener, vsGuidTable, inner);
            }

            /// <summary>
            /// When Items changes, the bar collection is told first and then UpdateItems is invoked
            /// on the inner menu; other property names do nothing here.
            /// </summary>
            protected override void OnAfterPropertyChanged(string name, IVsUIObject oldValue, IVsUIObject newValue)
            {
                if (name == "Items")
                {
                    eventListener.OnItemsPropertyChanged();
                    ErrorHandler.ThrowOnFailure(Inner.Invoke("UpdateItems", null, out object pvaOut));
                }
            }
        }

        /// <summary>
        /// The Extensions menu's item list with the add-in's submenu taken out while
        /// TopLevelMenuEnabled is true, so that the submenu appears only on the bar. With the flag
        /// off, the list matches the inner one. Its interface methods behave like those of
        /// MainMenuItemsCollection.
        /// </summary>
        class ExtensionsMenuItemsCollection : IVsUICollection, IVsUISimpleDataSource, IVsUIDispatch
        {
            readonly MainWindowDataSource dataSource;
            readonly IExtensionsMenuEventListener eventListener;
            readonly IVsGuidTable vsGuidTable;

            readonly IVsUICollection inner;
            readonly IList<IVsUIDataSource> items;
            readonly VsUICookieTable<IVsUICollectionChangeEvents> subscribers;

            IDisposable eventSubscription;

            public ExtensionsMenuItemsCollection(
                MainWindowDataSource dataSource,
                IExtensionsMenuEventListener eventListener,
                IVsGuidTable vsGuidTable,
                IVsUICollection inner)
            {
                try
                {
                    this.dataSource = dataSource;
                    this.eventListener = eventListener;
                    this.vsGuidTable = vsGuidTable;
                    this.inner = inner;
                    this.items = new List<IVsUIDataSource>();
                    this.subscribers = new VsUICookieTable<IVsUICollectionChangeEvents>();

                    this.dataSource.PropertyChanged += OnDataSourcePropertyChanged;
                    eventSubscription = inner.SubscribeCollectionChangeEvents(new EventSink(this));

                    InvalidateItems();
                }
                catch
                {
                    Disconnect();
                    throw;
                }
            }

            public int Invoke(string verb, object pvaIn, out object pvaOut)
            {
                return inner.Invoke(verb, pvaIn, out pvaOut);
            }

            public int EnumVerbs(out IVsUIEnumDataSourceVerbs ppEnum)
            {
                return inner.EnumVerbs(out ppEnum);
            }

            public int Close()
            {
                Disconnect();
                return inner.Close();
            }

            public int get_Count(out uint pnCount)
            {
                pnCount = unchecked((uint)items.Count);
                return VSConstants.S_OK;
            }

            public int GetItem(uint nItem, out IVsUIDataSource pVsUIDataSource)
            {
                if (nItem >= (ulong)items.Count)
                {
                    pVsUIDataSource = null;
                    return VSConstants.E_INVALIDARG;
                }

                pVsUIDataSource = items[unchecked((int)nItem)];
                return VSConstants.S_OK;
            }

            public int AdviseCollectionChangeEvents(IVsUICollectionChangeEvents pAdvise, out uint pCookie)
            {
                pCookie = subscribers.Insert(pAdvise);
                return VSConstants.S_OK;
            }

            public int UnadviseCollectionChangeEvents(uint cookie)
            {
                subscribers.Remove(cookie);
                return VSConstants.S_OK;
            }

            #region Internals

            void OnDataSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.MatchProperty(nameof(MainWindowDataSource.TopLevelMenuEnabled)))
                {
                    InvalidateItems();
                }
            }

            void OnInnerDisconnect()
            {
                Disconnect();
            }

            /// <summary>
            /// After rebuilding, the bar collection is told, because the submenu it places before
            /// Extensions comes from this same inner list.
            /// </summary>
            void OnInnerItemsChanged()
            {
                InvalidateItems();

                eventListener.OnItemsCollectionChanged();
            }

            class EventSink : IVsUICollectionChangeEvents, IVsUIEventSink
            {
                readonly ExtensionsMenuItemsCollection owner;

                public EventSink(ExtensionsMenuItemsCollection owner)
                {
                    this.owner = owner;
                }

                int IVsUICollectionChangeEvents.Disconnect(IVsUISimpleDataSource pSource) => ((IVsUIEventSink)this).Disconnect(pSource);

                int IVsUIEventSink.Disconnect(IVsUISimpleDataSource pSource)
                {
                    try
                    {
                        owner.OnInnerDisconnect();
                        return 0;
                    }
                    catch (Exception ex)
                    {
                        Log.ReportException(ex);
                        return VSConstants.E_FAIL;
                    }
                }

                int IVsUICollectionChangeEvents.OnAfterItemAdded(IVsUICollection pCollection, uint nItem)
                {
                    return HandleItemsChanged();
                }

                int IVsUICollectionChangeEvents.OnAfterItemRemoved(IVsUICollection pCollection, IVsUIDataSource pRemovedItem, uint nItem)
                {
                    return HandleItemsChanged();
                }

                int IVsUICollectionChangeEvents.OnAfterItemReplaced(IVsUICollection pCollection, IVsUIDataSource pNewItem, IVsUIDataSource pOldItem, uint nItem)
                {
                    return HandleItemsChanged();
                }

                int IVsUICollectionChangeEvents.OnInvalidateAllItems(IVsUICollection pCollection)
                {
                    return HandleItemsChanged();
                }

                private int HandleItemsChanged()
                {
                    try
                    {
                        owner.OnInnerItemsChanged();
                        return 0;
                    }
                    catch (Exception ex)
                    {
                        Log.ReportException(ex);
                        return VSConstants.E_FAIL;
                    }
                }
            }

            #endregion

            #region Impl

            void Disconnect()
            {
                if (dataSource != null)
                {
                    dataSource.PropertyChanged -= OnDataSourcePropertyChanged;
                }

                if (items != null)
                {
                    items.Clear();
                }

                if (eventSubscription != null)
                {
                    eventSubscription.Dispose();
                    eventSubscription = null;
                }

                subscribers.ForEach((_, subscriber) =>
                {
                    subscriber.Disconnect(this);
                });
                subscribers.Clear();
            }

            /// <summary>
            /// Walks the inner list with an index that is advanced by hand. An ordinary item is
            /// copied and moves i by one. A matching submenu, while the flag is on, is skipped
            /// together with the buttons that follow it. For example, [X, submenu, b1, b2, Y],
            /// where b1 and b2 are buttons, gives [X, Y]; with the flag off, all five are kept.
            /// </summary>
            void InvalidateItems()
            {
                var priveLixMenuId = ResolveModelId(vsGuidTable, PriveLixMenuId);

                items.Clear();

                ErrorHandler.ThrowOnFailure(inner.get_Count(out uint count));
                for (uint i = 0; i < count; )
                {
                    ErrorHandler.ThrowOnFailure(inner.GetItem(i, out IVsUIDataSource item));

                    // The flag is tested first, so with it off no UIType or ModelId is read and
                    // every item is kept.
                    if (dataSource.TopLevelMenuEnabled &&
                        GetUIType(item) == __VSCOMMANDTYPES.cCommandTypeMenu &&
                        GetModelId(item) == priveLixMenuId)
                    {
                        // Ignore Submenu
                        for (++i; i < count; ++i)
                        {
                            ErrorHandler.ThrowOnFailure(inner.GetItem(i, out item));
                            // Breaking here leaves i on the first item that is not a button, so
                            // the outer loop handles it rather than skipping it. If buttons run to
                            // the end, i reaches count and the outer loop ends.
                            if (GetUIType(item) != __VSCOMMANDTYPES.cCommandTypeButton)
                                break;
                        }
                    }
                    else
                    {
                        items.Add(item);
                        ++i;
                    }
                }

                subscribers.ForEach((_, subscriber) =>
                {
                    subscriber.OnInvalidateAllItems(this);
                });
            }

            #endregion
        }

        /// <summary>
        /// Implemented by MainMenuItemsCollection. ExtensionsMenuModel calls OnItemsPropertyChanged
        /// when its Items property changes, and ExtensionsMenuItemsCollection calls
        /// OnItemsCollectionChanged after it rebuilds.
        /// </summary>
        interface IExtensionsMenuEventListener
        {
            void OnItemsPropertyChanged();
            void OnItemsCollectionChanged();
        }

        #endregion
    }
}
