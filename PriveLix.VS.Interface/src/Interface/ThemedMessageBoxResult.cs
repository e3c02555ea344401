/*
 * What the user chose in a themed message box: a common button, or the index of a custom button (-1 when none).
 */
namespace PriveLix.VS.Interface
{
    public class ThemedMessageBoxResult
    {
        public enum CommonButton
        {
            Ok,
            Yes,
            No,
            Cancel,
            Retry,
            Close
        }

        public CommonButton? Button { get; set; }

        public int ButtonIndex { get; set; } = -1;
    }
}
