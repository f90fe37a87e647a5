using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DrawingIcon = System.Drawing.Icon;
using DrawingSystemIcons = System.Drawing.SystemIcons;

namespace Architect.FrameworkExtensions
{
    public static class SystemIconsExtensions
    {
        /// <summary>
        /// Only these four severities have icons, so looking up any other value, such as None,
        /// throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<MessageBoxImage, ImageSource> MessagesIcons = new Dictionary<MessageBoxImage, ImageSource>()
        {
            {MessageBoxImage.Exclamation, ToImageSource(DrawingSystemIcons.Exclamation)},
            {MessageBoxImage.Error, ToImageSource(DrawingSystemIcons.Error)},
            {MessageBoxImage.Information, ToImageSource(DrawingSystemIcons.Information)},
            {MessageBoxImage.Question, ToImageSource(DrawingSystemIcons.Question)}
        };

        public static ImageSource ToImageSource(this DrawingIcon icon)
        {
            // An empty rectangle converts the whole icon, and empty size options keep its native
            // size.
            return Imaging.CreateBitmapSourceFromHIcon(
                icon.Handle,
                System.Windows.Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
