/*
 * Adds a row of small clickable icons to the WPF status bar of the main window, one for each value
 * of StatusBarIconType. The constructor builds an indicator for every enum value up front and
 * routes each indicator's clicks into the single IconClicked event. Connect then finds the status
 * bar element by searching the visual tree, inserts a horizontal panel beside it and lets each
 * indicator add its image to that panel. Icon sets and the shown index go straight to the
 * indicator for the given type, so they can be set before Connect and appear once the controls
 * exist. Disconnect removes the controls and the panel again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.VisualStudio.Imaging;
using Microsoft.VisualStudio.Imaging.Interop;
using PriveLix.Utils;

namespace PriveLix.VS
{
    public class VS10StatusBarIconManager : SStatusBarIconManager, IStatusBarIconManager
    {
        #region Fields

        /// <summary>
        /// Parent panel of the status bar element that was found; it stays null until Connect and
        /// is set back to null by Disconnect, which uses it as its "connected" test.
        /// </summary>
        private DockPanel statusBarPanel;
        private StackPanel indicatorPanel;
        /// <summary>
        /// Filled in the constructor for every enum value, so a lookup by any defined type finds
        /// its indicator; a cast value outside the enum throws KeyNotFoundException from the
        /// indexer.
        /// </summary>
        private readonly Dictionary<StatusBarIconType, VS10StatusBarIndicator> indicators;

        #endregion Fields

        #region Public methods
        public VS10StatusBarIconManager()
        {
            Array values = Enum.GetValues(typeof(StatusBarIconType));
            indicators = new Dictionary<StatusBarIconType, VS10StatusBarIndicator>();
            foreach (StatusBarIconType iconType in values)
            {
                VS10StatusBarIndicator indicator = new VS10StatusBarIndicator(iconType);
                indicator.IconClicked += OnIconClicked;
                indicators[iconType] = indicator;
            }
        }

        /// <summary>
        /// Expects a Disconnect between two calls, since each call inserts another panel and has
        /// every indicator create a fresh control. Throws when the status bar element can't be
        /// found or its parent isn't a DockPanel.
        /// </summary>
        public void Connect(nint mainWindow)
        {
            UIElement statusBar = GetStatusBar(Application.Current.MainWindow as DependencyObject);
            this.statusBarPanel = GetStatusBarPanel(statusBar);
            this.indicatorPanel = new StackPanel() { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Bottom};
            DockPanel.SetDock(this.indicatorPanel, Dock.Right);
            // Inserting at the status bar element's own index puts the new panel just ahead of it
            // among the DockPanel's children, so the DockPanel lays the panel out first, docked to
            // the right.
            this.statusBarPanel.Children.Insert(this.statusBarPanel.Children.IndexOf(statusBar), this.indicatorPanel);

            foreach (VS10StatusBarIndicator indicator in indicators.Values)
            {
                indicator.CreateControl(indicatorPanel);
            }
        }

        /// <summary>
        /// Does nothing unless Connect has run. The indicator controls leave the panel before the
        /// panel leaves the status bar; the stored icons and indexes stay, so a later Connect shows
        /// the same state.
        /// </summary>
        public void Disconnect()
        {
            if (this.statusBarPanel != null)
            {
                foreach (VS10StatusBarIndicator indicator in indicators.Values)
                {
                    indicator.DestroyControl(indicatorPanel);
                }

                statusBarPanel.Children.Remove(indicatorPanel);
                statusBarPanel = null;
            }
        }

        public void SetIcons(StatusBarIconType iconType, ImageMoniker[] newIcons)
        {
            VS10StatusBarIndicator indicator = GetIndicator(iconType);
            indicator.SetIcons(newIcons);
        }

        public void SetIcons(StatusBarIconType iconType, System.Drawing.Icon[] newIcons, int priority)
        {
            GetIndicator(iconType).SetIcons(newIcons);
        }

        /// <summary>
        /// Returns -1 until an index has been set for the type, because every indicator starts
        /// there.
        /// </summary>
        public int GetCurrentIcon(StatusBarIconType iconType)
        {
            return GetIndicator(iconType).CurrentIndex;
        }

        public void SetCurrentIcon(StatusBarIconType iconType, int index)
        {
            VS10StatusBarIndicator indicator = GetIndicator(iconType);
            indicator.SetCurrentIcon(index);
        }

        #endregion Public methods

        #region Events

        /// <summary>
        /// Raised with the type of the clicked indicator, the kind of click and the pointer
        /// position in screen coordinates.
        /// </summary>
        public event StatusBarClickedDelegate IconClicked;

        #endregion Events

        #region Event Handlers

        private void OnIconClicked(
            StatusBarIconType iconType,
            StatusBarIconEvent iconEvent,
            int x,
            int y)
        {
            if (IconClicked != null)
            {
                IconClicked(iconType, iconEvent, x, y);
            }
        }

        #endregion Event Handlers

        #region Private methods

        private VS10StatusBarIndicator GetIndicator(StatusBarIconType iconType)
        {
            return indicators[iconType];
        }

        /// <summary>
        /// Emulate XPath for WPF visual tree hierarchy.
        /// </summary>
        /// <param name="container">The container node in the visual tree.
        /// Search begins from the child nodes of the container.</param>
        /// <param name="predicate">The predicate which evaluates each node.
        /// If returns true the particular node is returned.</param>
        /// <returns>The found element or null if no element starisfies the predicate.</returns>
        private static DependencyObject FindChildElement(DependencyObject container, Predicate<DependencyObject> predicate)
        {
            // Depth-first, pre-order search: each child is tested before its own subtree, and that
            // subtree before the next sibling. The first match in that order wins, and null comes
            // back when no node matches.
            for (int childIndex = 0; childIndex < VisualTreeHelper.GetChildrenCount(container); childIndex++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(container, childIndex);
                if (predicate(child))
                {
                    return child;
                }

                DependencyObject grandChild = FindChildElement(child, predicate);
                if (grandChild != null)
                {
                    return grandChild;
                }
            }

            return null;
        }

        private static string GetFrameworkElementName(DependencyObject obj)
        {
            return (string)obj.GetValue(FrameworkElement.NameProperty);
        }

        /// <summary>
        /// Tries three markers in turn, two element names and then a type name, and keeps the first
        /// that finds anything; each try walks the whole tree again. Throws when none match or when
        /// the match isn't a UIElement, and Connect lets that exception through.
        /// </summary>
        private static UIElement GetStatusBar(DependencyObject mainWindow)
        {
            DependencyObject root = FindChildElement(mainWindow, c => GetFrameworkElementName(c) == "PART_StatusBarRightFrameControlContainer");
            if (root == null)
            {
                root = FindChildElement(mainWindow, c => GetFrameworkElementName(c) == "PART_UserNotificationIndicatorHost");
            }

            if (root == null)
            {
                root = FindChildElement(mainWindow, c => c.GetType().Name == "WorkerThreadStatusBarContainer");
            }

            if (root == null)
            {
                throw new Exception("WPF StatusBar not found.");
            }

            if (!(root is UIElement))
            {
                throw new InvalidCastException("Cannot cast status bar object to UIElement");
            }

            return (UIElement)root;
        }

        /// <summary>
        /// Assumes the element's visual parent is a DockPanel; any other parent makes the cast
        /// throw InvalidCastException.
        /// </summary>
        private static DockPanel GetStatusBarPanel(UIElement statusBar)
        {
            return (DockPanel)VisualTreeHelper.GetParent(statusBar);
        }
        #endregion Private methods
    }
}
