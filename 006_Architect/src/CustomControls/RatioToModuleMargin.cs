using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Architect.CustomControls
{

#if CODE_ANALYSIS
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
#endif
    public class RatioToModuleMargin : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double left = System.Convert.ToDouble(5.525, CultureInfo.InvariantCulture) * System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            double top = System.Convert.ToDouble(37.0, CultureInfo.InvariantCulture) * System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            return new Thickness(left, top, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var bounds = (Thickness)value;
            return new object[] { bounds.Left, bounds.Top, bounds.Right, bounds.Bottom };
        }
    }
}
