/*
 * Opens the extension's top-level menu from code by finding its item in the main window's visual
 * tree. A visible item headed PRIVELIX at top level is opened and focused. Otherwise the
 * EXTENSIONS item is opened and its popup searched for the same header, and EXTENSIONS is closed
 * again if nothing is found. Returns true only when the submenu was opened.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PriveLix.VS
{
    using System;

    internal class MainMenuService : SMainMenuService, IMainMenuService
    {
        public bool OpenMainMenu()
        {
            MenuItem vsMenuItem = FindMenuItem(Application.Current.MainWindow, "PRIVELIX");
            if (vsMenuItem != null)
            {
                vsMenuItem.IsSubmenuOpen = true;
                vsMenuItem.Focus();

                return true;
            }

            vsMenuItem = FindMenuItem(Application.Current.MainWindow, "EXTENSIONS");
            if (vsMenuItem != null)
            {
                // The parent submenu is opened before the search so that its popup content is
                // shown when searched.
                vsMenuItem.IsSubmenuOpen = true;

                MenuItem childItem = FindMenuItem(GetNavigationContainer(vsMenuItem), "PRIVELIX");
                if (childItem != null)
                {
                    childItem.IsSubmenuOpen = true;
                    childItem.Focus();

                    return true;
                }

                vsMenuItem.IsSubmenuOpen = false;
            }

            return false;
        }

        /// <summary>
        /// Strips access-key underscores and upper-cases the rest, so "_Extensions" becomes
        /// "EXTENSIONS" and matches the constants above.
        /// </summary>
        private static string NormalizeHeader(string header)
        {
            if (header == null)
            {
                return null;
            }

            return header.Replace("_", "").ToUpperInvariant();
        }


        /// <summary>
        /// Depth-first search of the visual tree. It does not descend into menu items, so nested
        /// items are reached only through GetNavigationContainer.
        /// </summary>
        private static MenuItem FindMenuItem(DependencyObject window, string header)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(window); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(window, i);

                // HACK: Instead of using a direct reference to the class (VsMenuItem) that is 
                // internal to Visual Studio platform code - use its class's name as workaround.
                if (child.GetType().Name == "VsMenuItem")
                {
                    MenuItem item = child as MenuItem;
                    if (item != null && item.IsVisible && NormalizeHeader((string)item.Header) == header)
                    {
                        return item;
                    }
                }
                else
                {
                    MenuItem item = FindMenuItem(child, header);
                    if (item != null)
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the child of the menu item's PART_Popup template part, where its submenu items
        /// live, or the control itself when there is no such popup.
        /// </summary>
        private static UIElement GetNavigationContainer(ItemsControl itemsControl)
        {
            MenuItem menuItem = itemsControl as MenuItem;
            if (menuItem != null)
            {
                System.Windows.Controls.Primitives.Popup popup = menuItem.Template.FindName("PART_Popup", menuItem) as System.Windows.Controls.Primitives.Popup;
                if (popup != null && popup.Child != null)
                {
                    return popup.Child;
                }
            }

            return itemsControl;
        }
    }
}
