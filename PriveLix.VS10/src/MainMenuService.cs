/*
 * Locates the extension's top-level menu in the main window's visual tree and opens it.
 * OpenMainMenu passes the main window to FindMenuItem, which searches depth-first and returns the
 * first visible match; if none is found, false is returned and nothing changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PriveLix.VS10
{
    internal class MainMenuService : VS.SMainMenuService, VS.IMainMenuService
    {
        public bool OpenMainMenu()
        {
            MenuItem menuItem = FindMenuItem(Application.Current.MainWindow);
            if (menuItem != null)
            {
                menuItem.IsSubmenuOpen = true;
                menuItem.Focus();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Strips WPF access-key underscores and uppercases, so a header "_PriveLix" compares equal
        /// to "PRIVELIX"; a null header stays null and never matches.
        /// </summary>
        private static string NormalizeHeader(string header)
        {
            if (header == null)
            {
                return null;
            }
            return header.Replace("_", "").ToUpperInvariant();
        }

        private static MenuItem FindMenuItem(DependencyObject window)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(window); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(window, i);

                //This is a workaround, we cannot access internals of VS
                if (child.GetType().Name == "VsMenuItem")
                {
                    MenuItem menuItem = child as MenuItem;
                    if (menuItem != null)
                    {
                        if (menuItem.IsVisible && NormalizeHeader((string)menuItem.Header) == "PRIVELIX")
                        {
                            return menuItem;
                        }
                    }
                }
                else
                {
                    MenuItem result = FindMenuItem(child);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }
    }
}
