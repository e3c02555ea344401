using System;
using System.Windows.Forms;
using PriveLix.Utils;

namespace PriveLix.Core
{
    public delegate bool BooleanMethodInvoker();

    /// <summary>
    /// Runs a dialog's event handler so that a failure is logged and shown to the user instead of
    /// escaping into the WinForms message loop.
    /// </summary>
    public static class SafeCallback
    {
        public static void Invoke(MethodInvoker callback, ShowErrorMessageBoxHandler showErrorMessageBox)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Log.ReportException(e);
                showErrorMessageBox(ExceptionMessageRetriever.GetMessage(e));
            }
        }

        /// <summary>
        /// Returns the callback's answer, or true when it failed.
        /// </summary>
        public static bool Invoke(BooleanMethodInvoker callback, ShowErrorMessageBoxHandler showErrorMessageBox)
        {
            try
            {
                return callback();
            }
            catch (Exception e)
            {
                Log.ReportException(e);
                showErrorMessageBox(ExceptionMessageRetriever.GetMessage(e));
                return true;
            }
        }
    }
}
