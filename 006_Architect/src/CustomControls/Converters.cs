using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Architect.CustomControls
{

    public class LockedToOpacity : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Value must be a bool; unlocked items stay fully opaque, locked ones take the
            // parameter unchanged as their opacity.
            if (!(bool)value)
                return 1;

            return parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both value and parameter must be boxed decimals or the casts throw; true when value
            // is at most parameter.
            decimal basedValue = (decimal)value;
            decimal compareTo = (decimal)parameter;

            return basedValue <= compareTo ? true : false;
        }
        }

    public class DoubleToLeftMargin : IValueConverter
    {
        // Moves the control with input value as a secondary value
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Left = value − parameter, e.g. 120 with "20" gives 100, and ConvertBack adds the 20
            // back; a null parameter counts as 0.
            return new Thickness((double)value - System.Convert.ToInt32(parameter, CultureInfo.InvariantCulture), 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Thickness thickness = (Thickness)value;
            return thickness.Left + System.Convert.ToInt32(parameter, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Passes a level list's selected device on to the architecture. A list cleared because a
    /// device of another level was selected passes nothing, so the selection moves between the
    /// three lists without being lost.
    /// </summary>
    public class KeepSelectedDevice : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value ?? Binding.DoNothing;
        }
    }
}
