/*
 * Enumerations for the icon, button set and user choice of a plain message box, nested in one
 * static class; default(Result) is None.
 */
namespace PriveLix.VS.Interface
{
    public static class MessageBoxConstants
    {
        public enum Image
        {
            Critical,
            Error,
            Question,
            Warning,
            Information
        }

        public enum Button
        {
            OK,
            OKCancel,
            YesNoCancel,
            YesNo
        }

        public enum Result
        {
            None,
            OK,
            Cancel,
            Yes,
            No
        }
    }
}
