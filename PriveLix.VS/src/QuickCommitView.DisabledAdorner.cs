/*
 * Lays a translucent disabled-brush overlay over an element while that element is disabled, and
 * repaints when its enabled state flips. The constructor hooks IsEnabledChanged, whose handler
 * calls InvalidateVisual so that OnRender runs again and either paints the overlay or draws
 * nothing.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Microsoft.VisualStudio.PlatformUI;

namespace PriveLix.VS
{
    partial class QuickCommitView
    {
        private class DisabledAdorner : Adorner
        {
            public DisabledAdorner(UIElement adornedElement)
                : base(adornedElement)
            {
                adornedElement.IsEnabledChanged += OnIsEnabledChanged;
            }

            private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
            {
                this.InvalidateVisual();
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                base.OnRender(drawingContext);

                if (!AdornedElement.IsEnabled)
                {
                    var disabledBrush = (Brush)this.FindResource(CommonControlsColors.TextBoxBackgroundDisabledBrushKey);
                    // The overlay covers the element's whole RenderSize at 60 percent opacity, so
                    // the content beneath still shows through, dimmed.
                    drawingContext.PushOpacity(0.6);
                    drawingContext.DrawRectangle(disabledBrush, null, new Rect(AdornedElement.RenderSize));
                }
            }
        }
    }
}
