/*
 * Shows the message produced by ExceptionMessageRetriever in a modal error box owned by the given
 * window.
 */
using System;
using System.Windows;
using PriveLix.Core;


namespace PriveLix.VS
{
    internal static class ErrorUtils
    {
        public static void ReportException(Window parent, Exception ex)
        {
            string message = ExceptionMessageRetriever.GetMessage(ex);
            MessageBox.Show(parent, message, "PriveLix", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
