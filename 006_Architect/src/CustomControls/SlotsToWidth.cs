using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Architect.CustomControls
{
#if CODE_ANALYSIS
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
#endif
    public class SlotsToWidth : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var width = (int)value;
            var edgeMarginPhysical = 5.525;
            var totalWidth = System.Convert.ToDouble(10.0 * width, CultureInfo.InvariantCulture);
            return System.Convert.ToDouble(edgeMarginPhysical + totalWidth + edgeMarginPhysical, CultureInfo.InvariantCulture) * System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var totalWidth = System.Convert.ToDouble(value, CultureInfo.InvariantCulture) / System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            var edgeMarginPhysical = 5.525;
            return System.Convert.ToInt32((totalWidth - 2 * edgeMarginPhysical) / 10.0);
        }
    }
}
