/*
 * Icon and button options for a themed message box, as two nested enumerations.
 */
using System;

namespace PriveLix.VS.Interface
{
    public static class ThemedMessageBoxConstants
    {
        public enum Icon
        {
            Warning,
            Error,
            Information,
            Shield
        }

        /// <summary>
        /// The values are powers of two so that buttons combine with |, for example Ok | Cancel
        /// gives 3, and None is 0.
        /// </summary>
        [Flags]
        public enum CommonButton
        {
            None = 0,
            Ok = 1,
            Cancel = 2,
            Yes = 4,
            No = 8,
            Retry = 16,
            Close = 32
        }
    }
}
