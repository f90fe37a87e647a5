/*
 * Value converter that multiplies a double by a ratio taken from the converter parameter, which is
 * parsed in the invariant culture; ConvertBack divides by the same ratio. For example, 200 with
 * the parameter "0.25" becomes 50, and 50 converts back to 200.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Architect.CustomControls
{
    public class RatioToDimension : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var currentValue = (double) value;
            var ratio = System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);

            return currentValue * ratio;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var currentValue = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            var ratio = System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);

            // Double division does not throw, so a ratio of zero yields infinity or NaN.
            return currentValue / ratio;
        }
    }
}
