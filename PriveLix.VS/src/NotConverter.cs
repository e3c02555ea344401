using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace PriveLix.VS
{
    /// <summary>
    /// Implements a custom converter from a true to a false boolean value and back.
    /// </summary>
    public class NotConverter : IValueConverter
    {
        /// <summary>
        /// Converts a true boolean to a false boolean.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        /// <summary>
        /// Converts a false boolean to a true boolean.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
