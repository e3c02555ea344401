using System;
using System.Globalization;
using System.Windows.Data;

namespace PriveLix.VS
{
    /// <summary>
    /// Implements a custom converter that converts input double value to a ratio defined in converter parameter.
    /// </summary>
    public class RatioConverter : IValueConverter
    {
        #region IValueConverter Members
        /// <summary>
        /// Converts an input double value to a ratio defined in converter's parameter.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value) * (double)parameter;
        }

        /// <summary>
        /// Returns <c>null</c>. The method is not implemented.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
        #endregion

    }
}
