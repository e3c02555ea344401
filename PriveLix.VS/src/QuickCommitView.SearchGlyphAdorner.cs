/*
 * Overlays a right-aligned search glyph on a TextBox and switches the glyph's fill between two
 * resource brushes as the box is enabled or disabled. The constructor builds the glyph Path from a
 * geometry resource key and widens the box's right padding so typed text stays clear of the glyph.
 * It then hooks IsEnabledChanged so that UpdateGlyphBrush runs again on every toggle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PriveLix.VS
{
    partial class QuickCommitView
    {
        class SearchGlyphAdorner : AbstractStaticAdorner<Path>
        {
            private readonly object enabledBrushKey;
            private readonly object disabledBrushKey;

            public SearchGlyphAdorner(TextBox adornedElement,
                object glyphGeometryKey, object enabledBrushKey, object disabledBrushKey)
                : base(adornedElement, CreateChildElement(glyphGeometryKey))
            {
                this.enabledBrushKey = enabledBrushKey;
                this.disabledBrushKey = disabledBrushKey;

                var padding = adornedElement.Padding;
                // The right padding grows by the box's ActualHeight at construction time, which
                // reserves a slot about as wide as the box is tall for the glyph.
                padding.Right += adornedElement.ActualHeight;
                adornedElement.Padding = padding;

                adornedElement.IsEnabledChanged += OnIsEnabledChanged;

                UpdateGlyphBrush();
            }

            private static Path CreateChildElement(object glyphGeometryKey)
            {
                var path = new Path();
                // A resource reference, rather than a fixed value, keeps the geometry tied to its
                // key, so a replaced resource updates the glyph.
                path.SetResourceReference(Path.DataProperty, glyphGeometryKey);
                path.Stretch = Stretch.Uniform;
                path.HorizontalAlignment = HorizontalAlignment.Right;
                path.VerticalAlignment = VerticalAlignment.Center;
                path.Margin = new Thickness(5.0);
                // With hit testing off, clicks over the glyph reach the text box underneath.
                path.IsHitTestVisible = false;
                return path;
            }

            protected override Size ArrangeOverride(Size size)
            {
                // The child fills the whole adorned area, and its right alignment and 5-unit
                // margin then place the glyph inside that area.
                Child.Arrange(new Rect(new Point(), size));
                return size;
            }

            private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
            {
                UpdateGlyphBrush();
            }

            void UpdateGlyphBrush()
            {
                object fillKey;
                if (AdornedElement.IsEnabled)
                {
                    fillKey = this.enabledBrushKey;
                }
                else
                {
                    fillKey = this.disabledBrushKey;
                }
                Child.SetResourceReference(Path.FillProperty, fillKey);
            }
        }
    }
}
