using System;
using System.Windows;
using System.Windows.Controls;

namespace PriveLix.VS
{
    internal static class ValidationUtils
    {
        /// <summary>
        /// Throws the first validation error displayed by the control, if any.
        /// </summary>
        public static void CheckError(DependencyObject control)
        {
            if (System.Windows.Controls.Validation.GetHasError(control))
            {
                throw new InvalidOperationException(Convert.ToString(System.Windows.Controls.Validation.GetErrors(control)[0].ErrorContent));
            }
        }
    }
}
