using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PriveLix.VS
{
    /// <summary>
    /// Interaction logic for ProgressControl.xaml
    /// </summary>
    public partial class ProgressControl : UserControl
    {
        /// <summary>
        /// This storyboard forms the rotation animation
        /// </summary>
        private readonly Storyboard storyboardRotate;

        /// <summary>
        /// This control's instance
        /// </summary>
        // ReSharper disable InconsistentNaming
        private ProgressControl self;
        // ReSharper restore InconsistentNaming

        // Using a DependencyProperty as the backing store for IsProgressDisplayed.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsProgressDisplayedProperty = DependencyProperty.Register(
            "IsProgressDisplayed", typeof(bool), typeof(ProgressControl));

        // Using a DependencyProperty as the backing store for ProgressMessage.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ProgressMessageProperty = DependencyProperty.Register(
            "ProgressMessage", typeof(string), typeof(ProgressControl));

        /// <summary>
        /// Determines whether the control's viewer is displayed or not
        /// </summary>
        [DefaultValue(false)]
        public bool IsProgressDisplayed
        {
            get
            {
                return (bool)GetValue(IsProgressDisplayedProperty);
            }

            set
            {
                SetValue(IsProgressDisplayedProperty, value);
            }

        }

        /// <summary>
        /// Gets or sets the progress' message
        /// </summary>
        [DefaultValue("")]
        public string ProgressMessage
        {
            get
            {
                return (string)GetValue(ProgressMessageProperty);
            }

            set
            {
                SetValue(ProgressMessageProperty, value);
            }
        }

        public ProgressControl()
        {
            InitializeComponent();

            storyboardRotate = (Storyboard)Resources["StoryboardRotate"];
        }

        /// <summary>
        /// Fires when the rotation graphic has been loaded
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">the sender's event</param>
        private void OnCanvasLoaded(object sender, RoutedEventArgs e)
        {
            this.storyboardRotate.Begin(this, true);
        }
    }
}
