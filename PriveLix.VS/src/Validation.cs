/*
 * Provides a settable attached Error string and a read-only attached HasError flag. The Error
 * change callback keeps HasError equal to "Error is not null". HasError has no public setter
 * because its key is private, so it can change only through Error. Example: SetError(box,
 * "Required") makes HasError true, and SetError(box, null) makes it false again. An empty string
 * still counts as an error.
 */
using System;
using System.Windows;

namespace PriveLix.VS
{
    public static class Validation
    {
        private static readonly DependencyPropertyKey hasErrorPropertyKey = DependencyProperty.RegisterAttachedReadOnly("HasError", typeof(Boolean), typeof(Validation), new PropertyMetadata(false));
        public static readonly DependencyProperty HasErrorProperty = hasErrorPropertyKey.DependencyProperty;

        public static readonly DependencyProperty ErrorProperty = DependencyProperty.RegisterAttached("Error", typeof(String), typeof(Validation), new PropertyMetadata(null, OnErrorChanged));

        private static void OnErrorChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            // Runs on every change of Error, including clearing it, so HasError never goes stale.
            element.SetValue(hasErrorPropertyKey, e.NewValue != null);
        }

        public static Boolean GetHasError(DependencyObject element)
        {
            return (Boolean)element.GetValue(HasErrorProperty);
        }

        public static String GetError(DependencyObject element)
        {
            return (String)element.GetValue(ErrorProperty);
        }

        public static void SetError(DependencyObject element, String value)
        {
            element.SetValue(ErrorProperty, value);
        }
    }
}
