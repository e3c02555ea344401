/*
 * A custom button of a themed message box; Text is its caption.
 */
namespace PriveLix.VS.Interface
{
    public class ThemedMessageBoxButton
    {
        public string Text { get; set; }
    }
}
