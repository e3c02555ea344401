/*
 * Lists the icon kinds a message box can show; only Information exists.
 */
namespace PriveLix.VS.Interface
{
    public static class EnhancedMessageBoxConstants
    {
        public enum Icon
        {
            Information
        }
    }
}
