using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Architect.CustomControls
{
    public class CommandControl : UserControl
    {
        /// <summary>
        /// Both images default to the same placeholder, so an unset control shows it and does not
        /// change on hover; the default bitmap is created once and shared by every instance.
        /// </summary>
        public static readonly DependencyProperty DefaultImageProperty =
            DependencyProperty.Register("DefaultImage", typeof(ImageSource), typeof(CommandControl), new PropertyMetadata(new BitmapImage(new Uri("pack://application:,,,/Images/Menu/command_placeholder.png", UriKind.RelativeOrAbsolute))));

        public static readonly DependencyProperty HoverImageProperty =
            DependencyProperty.Register("HoverImage", typeof(ImageSource), typeof(CommandControl), new PropertyMetadata(new BitmapImage(new Uri("pack://application:,,,/Images/Menu/command_placeholder.png", UriKind.RelativeOrAbsolute))));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(CommandControl), new PropertyMetadata());

        /// <summary>
        /// Defaults to true, so a command counts as available unless turned off.
        /// </summary>
        public static readonly DependencyProperty IsAvailableProperty =
            DependencyProperty.Register("IsAvailable", typeof(bool), typeof(CommandControl), new PropertyMetadata(true));

        public CommandControl()
        {
        }

        /// <summary>
        /// Wrappers only call GetValue and SetValue, because XAML and bindings set the value
        /// without passing through them.
        /// </summary>
        public ImageSource DefaultImage
        {
            get { return (ImageSource)GetValue(DefaultImageProperty); }
            set { SetValue(DefaultImageProperty, value); }
        }

        public ImageSource HoverImage
        {
            get { return (ImageSource)GetValue(HoverImageProperty); }
            set { SetValue(HoverImageProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsAvailable
        {
            get { return (bool)GetValue(IsAvailableProperty); }
            set { SetValue(IsAvailableProperty, value); }
        }
    }
}
