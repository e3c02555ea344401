/*
 * A TextBox that selects all of its text whenever it gains focus, unless the SelectAllOnGotFocus
 * dependency property, true by default, is set to false.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace PriveLix.VS
{
    public class DialogTextBox : TextBox
    {
        public static readonly DependencyProperty SelectAllOnGotFocusProperty = DependencyProperty.Register(
            nameof(SelectAllOnGotFocus),
            typeof(bool),
            typeof(DialogTextBox),
            new PropertyMetadata(true));

        [DefaultValue(true)]
        public bool SelectAllOnGotFocus
        {
            get => (bool)GetValue(SelectAllOnGotFocusProperty);
            set => SetValue(SelectAllOnGotFocusProperty, value);
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            // Selection runs only after the base focus handling has finished, and with the
            // property false no selection is made at all.
            if (SelectAllOnGotFocus)
            {
                SelectAll();
            }
        }
    }
}
