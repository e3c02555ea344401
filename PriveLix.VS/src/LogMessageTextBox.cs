/*
 * Text box that draws a dashed vertical guideline at a chosen text column, measured in the box's
 * own font. A nested adorner sits over the text view found through the template part
 * PART_ContentHost. It places a single Line at the measured width minus the current horizontal
 * scroll. It re-measures when the column or the DPI changes. The adorner is attached on Loaded and
 * detached on Unloaded, and it learns of column changes through the GuidelineColumnChanged event.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PriveLix.VS
{
    public class LogMessageTextBox : TextBox
    {
        /// <summary>
        /// The default of 0 means no guideline; only positive values show one.
        /// </summary>
        public static readonly DependencyProperty GuidelineColumnProperty
            = DependencyProperty.Register(
                "GuidelineColumn", typeof(int), typeof(LogMessageTextBox),
                new PropertyMetadata(0, OnGuidelineColumnChanged));

        [DefaultValue(0)]
        public int GuidelineColumn
        {
            get { return (int)this.GetValue(GuidelineColumnProperty); }
            set { this.SetValue(GuidelineColumnProperty, value); }
        }

        /// <summary>
        /// The line's stroke binds to this brush; with the default null the line is laid out but
        /// paints nothing.
        /// </summary>
        public static readonly DependencyProperty GuidelineBrushProperty
            = DependencyProperty.Register(
                "GuidelineBrush", typeof(Brush), typeof(LogMessageTextBox),
                new PropertyMetadata(null));

        [DefaultValue(null)]
        public Brush GuidelineBrush
        {
            get { return (Brush)this.GetValue(GuidelineBrushProperty); }
            set { this.SetValue(GuidelineBrushProperty, value); }
        }

        /// <summary>
        /// Attach sets this field and OnUnloaded clears it; a non-null value means an adorner is in
        /// the adorner layer.
        /// </summary>
        GuidelineAdorner guidelineAdorner;

        public LogMessageTextBox()
        {
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
        }

        public event DependencyPropertyChangedEventHandler GuidelineColumnChanged;

        /// <summary>
        /// The metadata callback is static, so it re-raises the change as an instance event for the
        /// attached adorner.
        /// </summary>
        static void OnGuidelineColumnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as LogMessageTextBox;

            if (textBox != null && textBox.GuidelineColumnChanged != null)
                textBox.GuidelineColumnChanged(textBox, e);
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Attach returns false when the template has no usable content host; the field then
            // stays null and the next Loaded tries again.
            if (this.guidelineAdorner == null)
                GuidelineAdorner.Attach(this);
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Detach drops the event handlers that tie the adorner to this box. Clearing the field
            // lets a later Loaded attach a fresh adorner.
            if (this.guidelineAdorner != null)
            {
                this.guidelineAdorner.Detach();
                this.guidelineAdorner = null;
            }
        }

#pragma warning disable CA1812 // Internal class never instantiated
        class GuidelineAdorner: AbstractStaticAdorner<Line>
        {
            // It is a little silly to go to this much trouble to align with text
            // columns, rather than some fixed distance in standard device
            // coordinates, but it is what other applications do.
            //
            // - VS supports setting a page guide at a specific text column.
            // - Visual Studio Code supports setting rulers at specific text
            //   columns
            // - Sublime Text 3 supports setting rulers at specific text
            //   columns
            // - Atom.io supports setting rulers at specific text columns

            readonly LogMessageTextBox textBox;
            readonly ScrollViewer scrollViewer;
            AdornerLayer adornerLayer;
            /// <summary>
            /// Distance in device-independent units from the text view's left edge to the guideline
            /// column, before scrolling.
            /// </summary>
            double horizontalOffset = 0.0;

            public static bool Attach(LogMessageTextBox textBox)
            {
                // The template's content host is a ScrollViewer whose Content is the element
                // showing the text; the adorner goes over that element.
                var scrollViewer
                    = textBox.Template.FindName("PART_ContentHost", textBox)
                                    as ScrollViewer;

                if (scrollViewer != null
                    && scrollViewer.Content is Visual
                    && scrollViewer.Content is UIElement)
                {
                    var adorners = AdornerLayer.GetAdornerLayer(scrollViewer.Content as Visual);
                    var adorner = new GuidelineAdorner(
                            textBox,
                            scrollViewer.Content as UIElement, scrollViewer);
                    adorners.Add(adorner);
                    adorner.adornerLayer = adorners;
                    textBox.guidelineAdorner = adorner;
                    return true;
                }

                return false;
            }

            GuidelineAdorner(
                LogMessageTextBox textBox,
                UIElement textBoxView,
                ScrollViewer scrollViewer)
                : base(textBoxView, CreateChildElement(textBox))
            {
                this.textBox = textBox;
                this.scrollViewer = scrollViewer;

                textBox.GuidelineColumnChanged += OnGuidelineColumnChanged;
                scrollViewer.ScrollChanged += OnScrollViewScrollChanged;
                UpdateGuideline();
            }

            static Line CreateChildElement(LogMessageTextBox textBox)
            {
                var child = new Line();

                child.X1 = 0.0;
                child.Y1 = 0.0;
                child.X2 = 0.0;
                // A unit-length vertical segment; with zero width, Stretch.Uniform scales it to
                // the full height it is arranged in.
                child.Y2 = 1.0;

                child.HorizontalAlignment = HorizontalAlignment.Left;
                child.VerticalAlignment = VerticalAlignment.Top;
                child.Stretch = Stretch.Uniform;
                // Clicks and selection pass through the line to the text beneath it.
                child.IsHitTestVisible = false;

                child.StrokeThickness = 1.0;
                // Dash lengths are multiples of StrokeThickness, so the line is 3 units drawn and
                // 2 units blank.
                child.StrokeDashArray = new DoubleCollection() { 3.0, 2.0 };

                var binding = new Binding();
                binding.Source = textBox;
                binding.Path = new PropertyPath(GuidelineBrushProperty);
                binding.Mode = BindingMode.OneWay;
                // A one-way binding keeps the stroke in step when GuidelineBrush changes later.
                child.SetBinding(Shape.StrokeProperty, binding);

                return child;
            }

            /// <summary>
            /// With an offset of 560 and the view scrolled 100 units right, the line lands at x =
            /// 460; a column scrolled out of view gives a negative x.
            /// </summary>
            protected override Size ArrangeOverride(Size size)
            {
                // Offset is of the left edge of the guideline.
                this.Child.Arrange(
                    new Rect(
                        new Point(
                            this.horizontalOffset - scrollViewer.HorizontalOffset,
                            0),
                        size));

                return size;
            }

            public void Detach()
            {
                textBox.GuidelineColumnChanged -= OnGuidelineColumnChanged;
                scrollViewer.ScrollChanged -= OnScrollViewScrollChanged;
                if (adornerLayer != null)
                    adornerLayer.Remove(this);
            }

            void OnScrollViewScrollChanged(object sender, ScrollChangedEventArgs e)
            {
                this.InvalidateArrange();
            }

            void OnGuidelineColumnChanged(object sender, DependencyPropertyChangedEventArgs e)
            {
                this.UpdateGuideline();
            }

            protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
            {
                base.OnDpiChanged(oldDpi, newDpi);

                // The measured width depends on PixelsPerDip, so it is recomputed for the new DPI.
                this.UpdateGuideline();
            }

            void UpdateGuideline()
            {
                if (textBox.GuidelineColumn > 0)
                {
                    var dpi = VisualTreeHelper.GetDpi(this.AdornedElement);

                    var typeface = new Typeface(
                        textBox.FontFamily,
                        textBox.FontStyle, textBox.FontWeight, textBox.FontStretch);

                    // Measures a run of GuidelineColumn spaces in the box's font family, style,
                    // weight, stretch and size; the brush has no effect on width.
                    var formattedText = new FormattedText(
                        new String(' ', textBox.GuidelineColumn),
                        System.Globalization.CultureInfo.CurrentUICulture,
                        FrameworkElement.GetFlowDirection(textBox),
                        typeface, textBox.FontSize,
                        Brushes.Black,
                        null, // no numberSubstitution to apply
                        TextOptions.GetTextFormattingMode(textBox),
                        dpi.PixelsPerDip);

                    // The string is all spaces, and Width ignores trailing whitespace, so this
                    // property is needed. For column 80, with a space 7 units wide, it gives 560.
                    this.horizontalOffset = formattedText.WidthIncludingTrailingWhitespace;
                    this.Child.Visibility = Visibility.Visible;
                }
                else
                {
                    // A zero or negative column collapses the line and resets the offset.
                    this.horizontalOffset = 0.0;
                    this.Child.Visibility = Visibility.Collapsed;
                }

                this.InvalidateArrange();
            }
        }
#pragma warning restore CA1812
    }
}
