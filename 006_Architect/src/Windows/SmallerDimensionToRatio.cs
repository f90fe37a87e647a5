/*
 * Multi-binding converter that scales the smaller of two sizes by a ratio passed as the converter
 * parameter.
 */
using System;
using System.Windows.Data;

namespace Architect.Windows
{
  public class SmallerDimensionToRatio : IMultiValueConverter
  {
    /// <summary>
    /// values[0] and values[1] are read as width and height, so the binding must supply at least
    /// two values. Parsing uses the invariant culture, so a parameter such as "0.5" reads the same
    /// under every UI culture. Width 300, height 200 and parameter 0.5 give 0.5 * 200 = 100; equal
    /// sizes take the height branch with the same result.
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      decimal result;
      decimal width = System.Convert.ToDecimal(values[0], System.Globalization.CultureInfo.InvariantCulture);
      decimal height = System.Convert.ToDecimal(values[1], System.Globalization.CultureInfo.InvariantCulture);
      decimal ratio = System.Convert.ToDecimal(parameter, System.Globalization.CultureInfo.InvariantCulture);

      if (width < height)
        result = System.Convert.ToDecimal(width, System.Globalization.CultureInfo.InvariantCulture);
      else
        result = System.Convert.ToDecimal(height, System.Globalization.CultureInfo.InvariantCulture);

      return System.Convert.ToDouble(ratio * result, System.Globalization.CultureInfo.InvariantCulture);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      // Both outputs receive the same value, computed as the bound value divided by the parameter; a
      // zero parameter throws DivideByZeroException.
      decimal val = System.Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture);
      decimal ratio = System.Convert.ToDecimal(parameter, System.Globalization.CultureInfo.InvariantCulture);

      return new object[2] { System.Convert.ToDouble((val / ratio), System.Globalization.CultureInfo.InvariantCulture), System.Convert.ToDouble((val / ratio), System.Globalization.CultureInfo.InvariantCulture) };
    }
  }
}
