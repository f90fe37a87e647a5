using System;
using System.Globalization;
using System.Windows.Data;

namespace Architect.Networks
{
    /// <summary>
    /// Moves a bound coordinate by the offset given as the converter parameter, as NetworkDrawing
    /// does for the bus ends and the connection nodes.
    /// </summary>
    public class PointToOffset : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) + System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) - System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
        }
    }
}
