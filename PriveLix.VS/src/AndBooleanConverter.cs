/*
 * Multi-binding converter that yields true only when every bound value is true, stopping at the
 * first false; an empty value list gives true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PriveLix.VS
{
    public class AndBooleanConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (var value in values)
            {
                // Each value must be a boxed bool; any other value makes this cast throw.
                if (!(bool)value)
                    return false;
            }

            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
