/*
 * Maps a bool to one of two Visibility values set in markup, and maps back by comparing against
 * VisibilityIfTrue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PriveLix.VS
{
    public class BooleanToCustomVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Both properties default to Visible, the enum's zero value, until markup sets them.
        /// </summary>
        public Visibility VisibilityIfTrue { get; set; }
        public Visibility VisibilityIfFalse { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value
                ? this.VisibilityIfTrue
                : this.VisibilityIfFalse;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value other than VisibilityIfTrue reads as false; with Visible and Collapsed
            // configured, Hidden converts back to false.
            return (Visibility)value == this.VisibilityIfTrue;
        }
    }
}
