/*
 * Shows placeholder text over a TextBox or PasswordBox. The text sits in a second, non-interactive
 * TextBox laid out on top of the adorned control. The constructor subscribes to the control's
 * text, focus, mouse and enabled events. Text and focus changes recompute whether the watermark is
 * shown, while mouse and enabled changes pick which themed brush key colours it. Both states are
 * computed once at the end of the constructor, so the watermark is correct before any event fires.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PriveLix.Utils;

namespace PriveLix.VS
{
    public class TextBoxWatermarkAdorner : AbstractStaticAdorner<TextBox>
    {
        private readonly Object _foregroundBrushKey;
        private readonly Object _foregroundMouseOverBrushKey;
        private readonly Object _foregroundDisabledBrushKey;
        private readonly Boolean _showIfKeyboardFocused;

        /// <summary>
        /// The three brush keys are resource keys and are resolved dynamically. The
        /// showIfKeyboardFocused flag decides whether the watermark stays visible while an empty
        /// box has focus.
        /// </summary>
        public TextBoxWatermarkAdorner(Control adornedElement, String watermarkText, Object foregroundBrushKey, Object foregroundMouseOverBrushKey, Object foregroundDisabledBrushKey, Boolean showIfKeyboardFocused)
            : base(adornedElement, CreateChildElement(adornedElement, watermarkText))
        {
            _foregroundBrushKey = foregroundBrushKey;
            _foregroundMouseOverBrushKey = foregroundMouseOverBrushKey;
            _foregroundDisabledBrushKey = foregroundDisabledBrushKey;
            _showIfKeyboardFocused = showIfKeyboardFocused;

            // Only TextBox and PasswordBox are wired up. For any other Control nothing is
            // subscribed, and UpdateVisibility keeps the watermark collapsed because the text
            // stays null.
            switch (adornedElement)
            {
                case TextBox textBox:
                    textBox.TextChanged += OnTextChanged;
                    textBox.IsKeyboardFocusedChanged += OnIsKeyboardFocusedChanged;

                    textBox.MouseEnter += OnMouseEnter;
                    textBox.MouseLeave += OnMouseLeave;
                    textBox.IsEnabledChanged += OnIsEnabledChanged;
                    break;
                case PasswordBox passwordBox:
                    // One OnTextChanged handler serves both events. TextChangedEventArgs derives
                    // from RoutedEventArgs, so the same method fits TextChanged and
                    // PasswordChanged.
                    passwordBox.PasswordChanged += OnTextChanged;
                    passwordBox.IsKeyboardFocusedChanged += OnIsKeyboardFocusedChanged;

                    passwordBox.MouseEnter += OnMouseEnter;
                    passwordBox.MouseLeave += OnMouseLeave;
                    passwordBox.IsEnabledChanged += OnIsEnabledChanged;
                    break;
            }

            UpdateForeground();
            UpdateVisibility();
        }

        private static TextBox CreateChildElement(Control adornedElement, String watermarkText)
        {
            var textBox = new TextBox();
            textBox.Text = watermarkText;
            // The overlay must neither take focus nor receive clicks, so input goes through to the
            // real box underneath.
            textBox.Focusable = false;
            textBox.IsHitTestVisible = false;
            textBox.Background = Brushes.Transparent;
            textBox.BorderBrush = Brushes.Transparent;
            // Copying the adorned control's padding and vertical alignment puts the watermark text
            // where typed text would appear.
            textBox.Padding = adornedElement.Padding;
            textBox.VerticalContentAlignment = adornedElement.VerticalContentAlignment;
            return textBox;
        }

        private void OnTextChanged(Object sender, RoutedEventArgs e)
        {
            UpdateVisibility();
        }

        private void OnIsKeyboardFocusedChanged(Object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateVisibility();
        }

        private void OnMouseEnter(Object sender, MouseEventArgs e)
        {
            UpdateForeground();
        }

        private void OnMouseLeave(Object sender, MouseEventArgs e)
        {
            UpdateForeground();
        }

        private void OnIsEnabledChanged(Object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateForeground();
        }

        protected override Size ArrangeOverride(Size size)
        {
            // The overlay is stretched over the whole adorned area, starting at its top-left
            // corner.
            Child.Arrange(new Rect(new Point(0, 0), size));
            return size;
        }

        private void UpdateVisibility()
        {
            String text = null;

            switch (AdornedElement)
            {
                case TextBox textBox:
                    text = textBox.Text;
                    break;
                case PasswordBox passwordBox:
                    text = passwordBox.Password;
                    break;
            }

            // The box must be exactly empty for the watermark to show, so even a single space
            // hides it. A null text, which happens only for unsupported controls, also hides it.
            if (text != "")
            {
                Visibility = Visibility.Collapsed;
            }
            else if (AdornedElement.IsKeyboardFocused && !_showIfKeyboardFocused)
            {
                Visibility = Visibility.Collapsed;
            }
            else
            {
                Visibility = Visibility.Visible;
            }
        }

        private void UpdateForeground()
        {
            Object key;
            // Disabled takes priority over mouse-over. A disabled box under the pointer therefore
            // gets the disabled brush.
            if (!AdornedElement.IsEnabled)
            {
                key = _foregroundDisabledBrushKey;
            }
            else if (AdornedElement.IsMouseOver)
            {
                key = _foregroundMouseOverBrushKey;
            }
            else
            {
                key = _foregroundBrushKey;
            }

            // A resource reference rather than a fixed brush, so the colour follows theme changes
            // without recomputation.
            Child.SetResourceReference(Control.ForegroundProperty, key);
        }
    }
}
