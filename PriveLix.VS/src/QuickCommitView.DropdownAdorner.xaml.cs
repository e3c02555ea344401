/*
 * Shows a dropdown element under a host element only while keyboard focus is inside the host, with
 * its right edge lined up with the host's right edge. The constructor subscribes to focus-within
 * changes and sets visibility at once, so the starting state matches the current focus. Layout
 * measures the child at its own desired size and then places it just below the host.
 */
using System.Windows;

namespace PriveLix.VS
{
    partial class QuickCommitView
    {
        class DropdownAdorner : AbstractStaticAdorner<UIElement>
        {
            public DropdownAdorner(UIElement adornedElement, UIElement dropdownElement)
                : base(adornedElement, dropdownElement)
            {
                adornedElement.IsKeyboardFocusWithinChanged += OnIsKeyboardFocusWithinChanged;

                UpdateVisibility();
            }

            void OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
            {
                UpdateVisibility();
            }

            protected override Size MeasureOverride(Size constraint)
            {
                Child.Measure(constraint);
                return Child.DesiredSize;
            }

            protected override Size ArrangeOverride(Size size)
            {
                var listBox = Child.DesiredSize;
                // Example: a host 300 wide and 24 high with a child 560 wide puts the child at
                // (-260, 24). The right edges line up and the child extends to the left.
                var arrangedOrigin = new Point(AdornedElement.DesiredSize.Width - listBox.Width,
                    AdornedElement.DesiredSize.Height);
                Child.Arrange(new Rect(arrangedOrigin, listBox));
                return size;
            }

            void UpdateVisibility()
            {
                if (AdornedElement.IsKeyboardFocusWithin)
                {
                    Visibility = Visibility.Visible;
                }
                else
                {
                    Visibility = Visibility.Collapsed;
                }
            }
        }
    }
}
