using System.Windows;

namespace PriveLix.VS
{
    internal static class ThemedDialogResources
    {
        /// <summary>
        /// Key of the style the dialogs take; the package ships no themed dialog style of its own,
        /// so the key finds the window's default style.
        /// </summary>
        public static readonly object ThemedDialogStyleKey = typeof(Window);
    }
}
