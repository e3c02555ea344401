/*
 * A WPF control that shows its content as an alert of one of three kinds, taking its default icon
 * and its colours from its Type. Both dependency properties store nullable values with a null
 * default, and their getters turn null into Information and Blank. A change of Type picks an icon
 * in OnTypeChanged unless Icon was given a value elsewhere. The two nested converters map a Type
 * to the background and border brushes.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.VisualStudio.Imaging;
using Microsoft.VisualStudio.Imaging.Interop;
using Media = System.Windows.Media;

namespace PriveLix.VS
{
    internal sealed class Alert : ContentControl
    {
        /// <summary>
        /// The default is null, so OnTypeChanged runs only once Type is set, for example from null
        /// to Warning. Until then the icon stays Blank even though Type reads Information.
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register(
            nameof(Type), typeof(AlertType?), typeof(Alert), new PropertyMetadata(null, OnTypeChanged));

        public AlertType Type
        {
            // A stored null reads as Information.
            get => (AlertType?)GetValue(TypeProperty) ?? AlertType.Information;
            set => SetValue(TypeProperty, value);
        }

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            nameof(Icon), typeof(ImageMoniker?), typeof(Alert), new PropertyMetadata(null));

        public ImageMoniker Icon
        {
            get => (ImageMoniker?)GetValue(IconProperty) ?? KnownMonikers.Blank;
            set => SetValue(IconProperty, value);
        }

        public static readonly IValueConverter BackgroundConverter = new AlertBackgroundConverter();
        public static readonly IValueConverter BorderConverter = new AlertBorderConverter();

        static Alert()
        {
            // Makes WPF look up the default style keyed by the Alert type rather than the
            // ContentControl one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Alert), new FrameworkPropertyMetadata(typeof(Alert)));
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var result = base.MeasureOverride(constraint);
            return result;
        }

        private static void OnTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var alert = (Alert)d;
            // Only an icon still at its default is replaced, so a local, styled or bound Icon is
            // left alone. SetCurrentValue does not change the value source, so each later Type
            // change picks the icon again.
            if (DependencyPropertyHelper.GetValueSource(alert, IconProperty).BaseValueSource == BaseValueSource.Default)
            {
                // This reads through the getter, so resetting Type to null shows the information
                // icon.
                switch (alert.Type)
                {
                    case AlertType.Error:
                        alert.SetCurrentValue(IconProperty, KnownMonikers.StatusError);
                        break;
                    case AlertType.Warning:
                        alert.SetCurrentValue(IconProperty, KnownMonikers.StatusWarning);
                        break;
                    case AlertType.Information:
                        alert.SetCurrentValue(IconProperty, KnownMonikers.StatusInformation);
                        break;
                    default:
                        // Reached for a value outside the three named members, such as a cast
                        // (AlertType)5.
                        throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Defines the way an alert converts it's Type instance into a background brush.
        /// </summary>
        public sealed class AlertBackgroundConverter : IValueConverter
        {
            /// <summary>
            /// An alpha of 102 out of 255 makes each brush about 40% opaque, so the alert tints
            /// what lies behind it; Error gives ARGB 102, 255, 205, 200. Every call makes a new
            /// brush.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                switch ((AlertType)value)
                {
                    case AlertType.Error:
                    {
                        return new Media.SolidColorBrush(Media.Color.FromArgb(102, 255, 205, 200));
                    }
                    case AlertType.Warning:
                    {
                        return new Media.SolidColorBrush(Media.Color.FromArgb(102, 250, 230, 145));
                    }
                    case AlertType.Information:
                    {
                        return new Media.SolidColorBrush(Media.Color.FromArgb(102, 204, 229, 255));
                    }
                }

                // Values outside the three kinds throw here, and a null value already throws at
                // the unboxing cast.
                throw new InvalidOperationException();
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Only one-way bindings can use these converters.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Defines the way an alert converts it's Type instance into a border brush.
        /// </summary>
        public sealed class AlertBorderConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                switch ((AlertType)value)
                {
                    case AlertType.Error:
                    {
                        return new Media.SolidColorBrush(Media.Color.FromArgb(102, 255, 129, 130));
                    }
                    case AlertType.Warning:
                    {
                        return new Media.SolidColorBrush(Media.Color.FromArgb(102, 212, 167, 44));
                    }
                    case AlertType.Information:
                    {
                        return new Media.SolidColorBrush(Media.Color.FromArgb(102, 150, 200, 255));
                    }
                }

                throw new InvalidOperationException();
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
