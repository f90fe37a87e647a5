/*
 * Declares a command control that exposes connection state and a connected image as dependency
 * properties, so its XAML can bind or style against them. Beyond InitializeComponent the class
 * holds no logic.
 */
using System.Windows;
using System.Windows.Media;

namespace Architect.CustomControls
{
    /// <summary>
    /// Interaction logic for ConnectCommand.xaml
    /// </summary>
    public partial class ConnectCommand : CommandControl
    {
        /// <summary>
        /// Both flags default to false, so a new control reports neither connected nor connecting
        /// until a binding, style or setter changes them.
        /// </summary>
        public static readonly DependencyProperty IsConnectedProperty =
            DependencyProperty.Register("IsConnected", typeof(bool), typeof(ConnectCommand), new PropertyMetadata(false));

        public static readonly DependencyProperty IsConnectingProperty =
            DependencyProperty.Register("IsConnecting", typeof(bool), typeof(ConnectCommand), new PropertyMetadata(false));

        /// <summary>
        /// The default image is one BitmapImage built once for the metadata and shared by every
        /// instance that leaves ConnectedImage unset.
        /// </summary>
        public static readonly DependencyProperty ConnectedImageProperty =
            DependencyProperty.Register("ConnectedImage", typeof(ImageSource), typeof(ConnectCommand), new PropertyMetadata(
                new System.Windows.Media.Imaging.BitmapImage(
                    new System.Uri("pack://application:,,,/Images/Menu/command_placeholder.png",
                                   System.UriKind.RelativeOrAbsolute)
                )));

        public ConnectCommand()
        {
            InitializeComponent();
        }

        /// <summary>
        /// These wrappers only call GetValue and SetValue, because bindings and styles change the
        /// dependency property directly, so logic added here would not run for them.
        /// </summary>
        public bool IsConnected
        {
            get { return (bool)GetValue(IsConnectedProperty); }
            set { SetValue(IsConnectedProperty, value); }
        }
        public bool IsConnecting
        {
            get { return (bool)GetValue(IsConnectingProperty); }
            set { SetValue(IsConnectingProperty, value); }
        }
        public ImageSource ConnectedImage
        {
            get { return (ImageSource)GetValue(ConnectedImageProperty); }
            set { SetValue(ConnectedImageProperty, value); }
        }
    }
}
