/*
 * Adapts one or two delegates to IValueConverter, forwarding every argument to them unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PriveLix.VS
{
    public class DelegateConverter : IValueConverter
    {
        public delegate object ConvertDelegate(object value, Type targetType, object parameter, CultureInfo culture);

        private readonly ConvertDelegate convert;
        /// <summary>
        /// This delegate is optional; when it is null, ConvertBack returns null without calling
        /// anything.
        /// </summary>
        private readonly ConvertDelegate convertBack;

        public DelegateConverter(ConvertDelegate convert, ConvertDelegate convertBack = null)
        {
            this.convert = convert;
            this.convertBack = convertBack;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The convert delegate is required; a null passed to the constructor fails here with a
            // NullReferenceException.
            return this.convert(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (this.convertBack != null)
                return this.convertBack(value, targetType, parameter, culture);

            return null;
        }
    }
}
