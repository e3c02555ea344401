/*
 * Drives one status bar icon: a 16x16 CrispImage that shows either an image moniker or a Windows
 * icon, picked by index from the set it was last given. Icons and index can be stored at any time,
 * but UpdateControl applies them only while the control exists, so CreateControl replays the
 * stored state. Mouse down and mouse up on the image become click and double-click events that
 * carry screen coordinates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.VisualStudio.Imaging;
using Microsoft.VisualStudio.Imaging.Interop;
using PriveLix.Utils;

namespace PriveLix.VS
{
    internal class VS10StatusBarIndicator
    {
        #region Fields

        private CrispImage control;
        /// <summary>
        /// When not null, the monikers win over the Windows icons; SetIcons with Windows icons
        /// clears this so that the icons are shown.
        /// </summary>
        private ImageMoniker[] imageMonikers;
        private System.Drawing.Icon[] icons;
        /// <summary>
        /// -1 hides the image; any other value indexes whichever array is in use, and callers must
        /// keep it within that array's bounds or UpdateControl throws IndexOutOfRangeException.
        /// </summary>
        private int currentIndex;
        private readonly StatusBarIconType iconType;

        #endregion Fields
        public VS10StatusBarIndicator(StatusBarIconType iconType)
        {
            this.currentIndex = -1;
            this.iconType = iconType;
        }
        #region Public methods

        public void CreateControl(Panel panel)
        {
            this.control = new CrispImage();
            this.control.Width = 16;
            this.control.Height = 16;
            this.control.Margin = new Thickness(0, 2, 2, 3);
            // Starts hidden; the UpdateControl call below shows it if an index and icons were
            // stored earlier.
            this.control.Visibility = Visibility.Hidden;
            this.control.MouseDown += OnMouseDown;
            this.control.MouseUp += OnMouseUp;

            panel.Children.Add(this.control);
            UpdateControl();
        }

        /// <summary>
        /// Leaves the stored icons and index untouched, so a later CreateControl shows the same
        /// icon again.
        /// </summary>
        public void DestroyControl(Panel panel)
        {
            if (this.control != null)
            {
                panel.Children.Remove(this.control);
                this.control = null;
            }
        }

        public void SetIcons(ImageMoniker[] newIcons)
        {
            this.imageMonikers = newIcons;
            UpdateControl();
        }

        public void SetIcons(System.Drawing.Icon[] newIcons)
        {
            this.icons = newIcons;
            this.imageMonikers = null;
            UpdateControl();
        }

        public int CurrentIndex => this.currentIndex;

        public void SetCurrentIcon(int index)
        {
            this.currentIndex = index;
            UpdateControl();
        }

        #endregion Public methods

        #region Events

        public event StatusBarClickedDelegate IconClicked;

        /// <summary>
        /// An index below 0 hides the image. With no monikers the Windows icon at the index is
        /// turned from its HICON into a WPF bitmap; otherwise the moniker at the index is shown.
        /// For example, after SetIcons with an Icon array and SetCurrentIcon(1), the second icon's
        /// handle is converted and the image becomes visible.
        /// </summary>
        public void UpdateControl()
        {
            if (this.control == null)
            {
                return;
            }

            if (currentIndex < 0)
            {
                this.control.Visibility = Visibility.Hidden;
            }
            else if (this.imageMonikers == null)
            {
                System.Drawing.Icon icon = this.icons[this.currentIndex];
                this.control.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                    icon.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                this.control.Visibility = Visibility.Visible;
            }
            else
            {
                this.control.Moniker = this.imageMonikers[this.currentIndex];
                this.control.Visibility = Visibility.Visible;
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // WPF reports the second press of a double click on MouseDown with ClickCount 2, so
            // double clicks are raised here while single clicks come from MouseUp. A left double
            // click therefore produces LeftClick, LeftDoubleClick and LeftClick, in that order.
            if (e.ClickCount >= 2)
            {
                switch (e.ChangedButton)
                {
                    case MouseButton.Left:
                        FireEvent(StatusBarIconEvent.LeftDoubleClick, e);
                        break;
                    case MouseButton.Right:
                        FireEvent(StatusBarIconEvent.RightDoubleClick, e);
                        break;
                }
            }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            switch (e.ChangedButton)
            {
                case MouseButton.Left:
                    FireEvent(StatusBarIconEvent.LeftClick, e);
                    break;
                case MouseButton.Right:
                    FireEvent(StatusBarIconEvent.RightClick, e);
                    break;
            }
        }

        /// <summary>
        /// Does nothing while nobody listens. The pointer position is turned from control
        /// coordinates into screen pixels so that handlers can place a context menu there, and
        /// Convert.ToInt32 rounds each coordinate to the nearest integer.
        /// </summary>
        private void FireEvent(StatusBarIconEvent iconEvent, MouseButtonEventArgs e)
        {
            if (IconClicked != null)
            {
                var position = e.GetPosition(control);
                position = control.PointToScreen(position);
                IconClicked(iconType, iconEvent, Convert.ToInt32(position.X), Convert.ToInt32(position.Y));
            }
        }

        #endregion Events
    }
}
