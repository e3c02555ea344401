/*
 * Makes WPF look up a default style keyed by PageHeading instead of reusing TextBlock's style.
 */
using System.Windows.Controls;

namespace PriveLix.VS
{
    internal sealed class PageHeading : TextBlock
    {
        static PageHeading()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PageHeading), new System.Windows.FrameworkPropertyMetadata(typeof(PageHeading)));
        }
    }
}
